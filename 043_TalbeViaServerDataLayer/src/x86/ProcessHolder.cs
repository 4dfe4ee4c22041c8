/*
 * Starts and owns one child process running the 32-bit subsystem executable, together with a pool
 * of WCF channels to it. The executable path is resolved once per type by probing next to the
 * entry executable and the configuration file, then under an optional Path32 setting.
 * Factory.Create launches the child with this process's id as its argument. It builds the pool
 * from a binding and address derived from the child's id, then blocks until a channel answers with
 * a matching version or a minute passes. Exit is tracked through the Process Exited event and a
 * flag, and StopProcess shuts the child down once: pool, soft exit request, then kill.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.x86;

namespace TalbeVia.Server.DataLayer.x86
{
    using Connection = TalbeVia.Server.DataLayer.Interfaces.x86.Connection;

    internal sealed class ProcessHolder : IProcessHolder
    {
        /// <summary>
        /// File name that ProbePath looks for in each candidate folder.
        /// </summary>
        const string _DorvaDorExeName = "TalbeVia.Server.32.exe";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Resolved during type initialization; if GetSubsystem32Path throws, the type fails to
        /// initialize and every later use of ProcessHolder throws TypeInitializationException.
        /// </summary>
        private static readonly string ExternalPath = GetSubsystem32Path();
        private readonly Process currentProcess;
        private readonly ChannelPool currentPool;
        /// <summary>
        /// Supplied by the factory caller and invoked on each WaitConnection attempt; an
        /// ObjectDisposedException from it ends the wait.
        /// </summary>
        private readonly Action _checkDisposed;
        /// <summary>
        /// Counts StopProcess calls; only the call that raises it to 1 performs the shutdown.
        /// </summary>
        private int stopping;
        /// <summary>
        /// Cached after Start, so Id and log messages still work after the Process object is
        /// closed.
        /// </summary>
        private readonly int _processId;
        /// <summary>
        /// Set to 1 by SetExited from the Exited handler or from HasExited, and never reset.
        /// </summary>
        private int _exited;

        public sealed class Factory : IProcessHolderFactory
        {
            /// <summary>
            /// Starts the child and waits for it. WaitConnection returns without throwing when the
            /// minute runs out or the child exits, so the returned holder may not be connected; a
            /// version mismatch or disposal during the wait throws instead.
            /// </summary>
            public IProcessHolder Create(Action checkDisposed, EventHandler OnExit)
            {
                log.InfoFormat("Create. Запускам новый процесс");
                var r = new ProcessHolder(checkDisposed, OnExit);
                r.WaitConnection();
                return r;
            }
        }

        /// <summary>
        /// EnableRaisingEvents is needed for Process.Exited to fire. The owner's onExit is attached
        /// to this holder's Exited event, which process_Exited raises after checking the id.
        /// </summary>
        private ProcessHolder(Action checkDisposed, EventHandler onExit)
        {
            _checkDisposed = checkDisposed;
            var p = new Process()
            {
                StartInfo = new ProcessStartInfo(ExternalPath, Process.GetCurrentProcess().Id.ToString()),
                EnableRaisingEvents = true
            };
            p.Exited += process_Exited;
            Exited += onExit;
            currentProcess = p;

            if (!p.Start())
            {
                throw new System32Exception(log, "Не удалось запустить процесс [{0}]", ExternalPath);
            }
            _processId = p.Id;
            var binding = Connection.CreateBinding();
            var address = Connection.CreateAddress(p.Id);
            // The binding and address are derived from the child's process id, so each child gets
            // its own endpoint.
            currentPool = new ChannelPool(binding, address);
        }

        public int Id
        {
            get
            {
                return _processId;
            }
        }

        /// <summary>
        /// Any exception while querying the process is logged and reported as exited, including the
        /// one Process throws after StopProcess has called Close.
        /// </summary>
        public bool HasExited
        {
            get
            {
                try
                {
                    if (_exited > 0)
                    {
                        return true;
                    }
                    var r = currentProcess.HasExited;
                    if (r)
                    {
                        SetExited();
                    }

                    return r;

                }
                catch (Exception e)
                {
                    log.Warn("HasExited", e);
                    return true;
                }
            }
        }

        /// <summary>
        /// Callers dispose the returned holder, as WaitConnection does with using.
        /// </summary>
        public IPoolableObjectHolder<ITalbeViaService32Channel> Get()
        {
            return currentPool.Get();
        }

        /// <summary>
        /// Only the first call proceeds; repeated or concurrent calls return at once, even while
        /// the first is still running.
        /// </summary>
        public void StopProcess()
        {
            int count = Interlocked.Increment(ref stopping);
            if (count != 1)
            {
                log.Warn("StopProcess. Получено несколько запросов на остановку. Игнорируем.");
                return;
            }

            log.InfoFormat("StopProcess. Начинаем остановку процесса {0}", _processId);
            try
            {
                // Each stage has its own try/catch, so a failure is logged and the next stage
                // still runs.
                currentPool.Dispose();
            }
            catch (Exception e)
            {
                log.InfoFormat("StopProcess. Ошибка при очистке пула соединений к процессу {0}: {1}", _processId, e);
            }

            try
            {
                // The pool is already disposed, so the exit request is sent through
                // ChannelPool.InvokeExit with a fresh binding and address.
                if (!currentProcess.HasExited)
                {
                    var ea = Connection.CreateAddress(_processId);
                    var b = Connection.CreateBinding();
                    ChannelPool.InvokeExit(b, ea);
                    log.DebugFormat("StopProcess. Успешно послан сигнал о мягкой остановке ");
                }
            }
            catch (Exception e)
            {
                log.InfoFormat("StopProcess.Ошибка при мягкой остановке процесса {0}: {1}", _processId, e);
            }
            // Waits up to 5 seconds for a soft exit; if the child is still running it is killed
            // and given another 5 seconds, so this can block about 10 seconds plus the exit
            // request.
            if (!currentProcess.HasExited && !currentProcess.WaitForExit(5000))
            {
                log.WarnFormat("StopProcess. Не дождались завершения процесса при мягкой остановке {0}. Останавливаем жестко", _processId);

                try
                {
                    currentProcess.Kill();
                    if (!currentProcess.WaitForExit(5000))
                    {
                        log.InfoFormat("StopProcess. Не дождались завершения процесса {0}", _processId);
                    }
                }
                catch (Exception e)
                {
                    log.InfoFormat("StopProcess. Ошибка при жесткой остановке процесса {0}: {1}", _processId, e);
                }
            }

            try
            {
                // Frees the Process handle; afterwards currentProcess.HasExited throws, which the
                // HasExited property turns into true.
                currentProcess.Close();
            }
            catch (Exception)
            {
                log.Debug("StopProcess. Ошибка при очистке ресурсов");
            }
            log.InfoFormat("StopProcess. Остановка процесса {0} завершена", _processId);
        }

        /// <summary>
        /// Backing delegate for Exited, raised by process_Exited.
        /// </summary>
        private event EventHandler ed;

        /// <summary>
        /// The accessors combine or remove handlers in a compare-and-swap loop, retrying when
        /// another thread changed ed between the read and the exchange, so concurrent subscriptions
        /// are not lost.
        /// </summary>
        public event EventHandler Exited
        {
            add
            {
                var d = ed;
                EventHandler a;
                do
                {
                    a = d;
                    var b = (EventHandler)Delegate.Combine(a, value);
                    d = Interlocked.CompareExchange(ref ed, b, a);
                } while (d != a);
            }
            remove
            {
                var d = ed;
                EventHandler a;
                do
                {
                    a = d;
                    var b = (EventHandler)Delegate.Remove(a, value);
                    d = Interlocked.CompareExchange(ref ed, b, a);
                } while (d != a);
            }
        }

        /// <summary>
        /// Polls the child at half-second intervals for up to one minute of local clock time. Each
        /// attempt checks for exit, runs the owner's disposed check, borrows a channel and compares
        /// the subsystem version with the application version. Connection errors and other
        /// unexpected errors are logged and retried, so about 120 attempts fit in the minute when
        /// each fails fast. A version mismatch or ObjectDisposedException propagates, while a child
        /// exit or timeout just ends the wait.
        /// </summary>
        private void WaitConnection()
        {
            log.DebugFormat("WaitConnection. Вход");

            var waitClientTill = DateTime.Now.AddMinutes(1);
            while (DateTime.Now < waitClientTill)
            {
                try
                {
                    if (currentProcess.HasExited)
                    {
                        log.InfoFormat("WaitConnection. Процедура ожидания прервана смертью пациента");
                        break;
                    }
                    CheckDisposed();
                    using (var channel = currentPool.Get())
                    {
                        var v = channel.Object.GetSubsystemVersion();
                        var sv = new Version(CommonUtils.ApplicationVersion);
                        // Version equality needs every component to match; for example "1.2" and
                        // "1.2.0" differ because an unspecified build is -1. On a mismatch the
                        // child is told to exit before the throw.
                        if (v != sv)
                        {
                            channel.Object.Exit();
                            throw new System32Exception(log,
                                "Версия 32-битной подсистемы {0} не совпадает с версией сервера {1}", v, sv);
                        }
                        log.InfoFormat("WaitConnection. Успешно подключились к процессу {0}", _processId);
                        return;
                    }
                }
                catch (System32Exception)
                {
                    throw;
                }
                catch (CommunicationException)
                {
                    log.DebugFormat("WaitConnection. Ожидаем процесса 32-битной подсистемы на ошибке");
                    Thread.Sleep(500);
                }
                catch (ObjectDisposedException)
                {
                    log.InfoFormat("WaitConnection. Процедура ожидания прервана по Dispose");
                    throw;
                }
                catch (Exception e)
                {
                    log.Debug("WaitConnection. Ожидаем процесса 32-битной подсистемы на ОБЩЕЙ ошибке", e);
                    Thread.Sleep(500);
                };
            }
        }

        /// <summary>
        /// Ignores events whose sender is not a Process or has a different id. For its own child it
        /// sets the exit flag, unsubscribes so this runs at most once, and raises Exited for onExit
        /// and any other subscribers.
        /// </summary>
        void process_Exited(object sender, EventArgs e)
        {
            var process = sender as Process;

            if (process == null)
            {
                return;
            }
            log.InfoFormat("Process_Exited. Получено событие о завершении процесса {0}", process.Id);

            if (_processId != process.Id)
            {
                log.WarnFormat("Process_Exited. Получено событие о завершении НЕ НАШЕГО процесса {0}", process.Id);
                return;
            }
            SetExited();
            currentProcess.Exited -= process_Exited;


            if (ed != null)
            {
                ed.Invoke(this, e);
            }
        }

        private void CheckDisposed()
        {
            _checkDisposed();
        }

        private void SetExited()
        {
            Interlocked.Exchange(ref _exited, 1);
        }

        /// <summary>
        /// Search order is the entry executable's folder, then the configuration file's folder,
        /// then, only if Path32 is set, each of those folders combined with Path32. It throws
        /// System32Exception when Path32 is missing or no candidate holds the executable. Example:
        /// with the executable in folder A and Path32 set to x86, the third candidate is
        /// A\x86\TalbeVia.Server.32.exe.
        /// </summary>
        private static string GetSubsystem32Path()
        {
            string path;
            var exePath = GetExePath();
            if (ProbePath(exePath, "EXE", out path))
            {
                return path;
            }
            var config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (ProbePath(config, "CONFIG", out path))
            {
                return path;
            }
            var sPath = AppSettingsHelper.GetAppSettingsString("Path32", null);
            if (string.IsNullOrEmpty(sPath))
            {
                log.Warn("Exe 32-битной подсиcтемы не найден и не задан Path32 в конфиге");
                throw new System32Exception(log, "Исполняемый файл 32-битной подсистемы не найден");
            }
            if (ProbePath(ShiftPath(exePath, sPath), "Shifted EXE", out path))
            {
                return path;
            }
            if (ProbePath(ShiftPath(config, sPath), "Shifted CONFIG", out path))
            {
                return path;
            }
            throw new System32Exception(log, "Исполняемый файл 32-битной подсистемы не найден");
        }

        /// <summary>
        /// Appends a placeholder file name because ProbePath takes the directory of its argument,
        /// so that file need not exist. An absolute shift replaces the base folder, since
        /// Path.Combine keeps only a rooted second part.
        /// </summary>
        private static string ShiftPath(string path, string shift)
        {
            path = Path.GetDirectoryName(path);
            path = Path.Combine(path, shift);
            return Path.Combine(path, "Fake.txt");
        }

        /// <summary>
        /// Sets path to the candidate even when it does not exist; only the returned bool says
        /// whether it was found.
        /// </summary>
        private static bool ProbePath(string samplePath, string pathDesc, out string path)
        {
            var directoryPath = Path.GetDirectoryName(samplePath);
            log.DebugFormat("ProbePath. Передан путь [{0}], ищем в папке [{1}]", samplePath, directoryPath);
            path = Path.Combine(directoryPath, _DorvaDorExeName);// TalbeVia.Server.32.exe
            if (File.Exists(path))
            {
                log.InfoFormat("ProbePath. Exe 32-битной подсиcтемы будет стартовать из каталога {1}: {0}",
                    path, pathDesc);
                return true;
            }
            log.DebugFormat("ProbePath. Exe 32-битной подсиcтемы не найден в каталоге {1}: {0}", path, pathDesc);
            return false;
        }

        /// <summary>
        /// Falls back to the main module's file when there is no managed entry assembly, as when
        /// unmanaged code hosts the runtime.
        /// </summary>
        private static string GetExePath()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                return entryAssembly.Location;
            }
            var c = Process.GetCurrentProcess();
            return c.MainModule.FileName;
        }

    }
}
