/*
 * Runs the application server as a Windows service or, when started interactively, as a console
 * program that can also install or uninstall through InternalInstall. Main configures log4net,
 * hooks unhandled-exception logging, tunes the thread pool and logs version details hourly before
 * choosing a mode. OnStart creates a DorvaDor instance, checks its licence and opens a WCF host
 * around it as a singleton, then optionally opens a WS-Trust STS host on that same instance, then
 * starts disk cleanup. OnStop reverses this, and the static ping task runs only while the main
 * host is up.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Services;
using log4net;
using log4net.Config;
using ServiceModel = System.ServiceModel;
using ServiceProcess = System.ServiceProcess;

using TalbeVia.DiskTools;

namespace TalbeVia.ServerService
{
    using System.Diagnostics;
    using System.Threading;
    using System.IdentityModel.Configuration;
    using System.IdentityModel.Tokens;
    using TalbeVia.Server;
    using TalbeVia.Server.WIF;
    using DiskTools = TalbeVia.DiskTools.DiskTools;

    /// <summary>
    /// Hosts keep the running DorvaDor as the WCF singleton, so StopServer and the STS host both
    /// reach the server object through _serviceHost.SingletonInstance.
    /// </summary>
    public class TalbeViaWinService : ServiceProcess.ServiceBase
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared across instances; OnStart starts it after the licence check and StopServer stops
        /// it, so it runs only between a successful start and the next stop.
        /// </summary>
        static IPeriodicTimerTask ping = LogHelper.CreateFlushLogTask();

        /// <summary>
        /// Names of NetTcpBinding sections in the config file; NetTcpBinding(string) loads binding
        /// settings by this name.
        /// </summary>
        const string STSConfigUserNameBindingName = "AuthorizationServer_NetTcpBinding_UserName";
        const string STSConfigWindowsBindingName = "AuthorizationServer_NetTcpBinding_Windows";
        /// <summary>
        /// App-setting keys holding the endpoint addresses for the two STS endpoints.
        /// </summary>
        const string STSConfigWindowsUriName = "AuthorizationServerWindowsUri";
        const string STSConfigUserNameUriName = "AuthorizationServerUserNameUri";
        /// <summary>
        /// App-setting key for the age in days after which temp files are deleted; StartDiskTools
        /// falls back to 7.
        /// </summary>
        const string TemporaryFilesKeepDays = "TemporaryFilesKeepDays";

        ServiceModel.ServiceHost _serviceHost;
        ServiceModel.ServiceHost _stsServiceHost;

        public TalbeViaWinService()
        {
            // Set before the service runs, so the name comes from the ServiceName app setting and
            // defaults to "DorvaDor" when absent.
            ServiceName = AppSettingsHelper.GetAppSettingsString("ServiceName", "DorvaDor");

            log.Info("Имя службы при регистрации: " + ServiceName);
        }

        static void Main()
        {
            {
                // Logging is set up first so that every later log call in Main, including
                // DumpVersion, is written; ConfigureAndWatch also reloads log settings when the
                // config file changes.
                var configFile = new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

                XmlConfigurator.ConfigureAndWatch(configFile);
            }

            {
                log.Info("Сервис запускается");

                DumpVersion();
            }

            // Registered before any server code runs, so crashes during startup are logged with
            // the build version.
            AppDomain.CurrentDomain.UnhandledException +=
                CurrentDomain_UnhandledException;

            // With DebuggerBreak=true, an already attached debugger breaks at once; otherwise
            // Launch asks for one and breaks only if attaching succeeded.
            bool breakOnLaunch = AppSettingsHelper.GetAppSettingsBool("DebuggerBreak", false);

            if (breakOnLaunch)
            {
                if (!Debugger.IsAttached)
                {
                    if (Debugger.Launch())
                        Debugger.Break();
                }
                else
                {
                    Debugger.Break();
                }
            }

            {
                SetupThreadPool();
            }

            // Repeats the startup version dump every hour so long-running logs still show which
            // build and host wrote them.
            var periodicLoggerStatus = TimerUtils.StartPeriodicTask(TimeSpan.FromHours(1), DumpVersion);

            var service = new TalbeViaWinService();

            if (Environment.UserInteractive)
            {
                log.Info("UserInteractive");

                var args = Environment.GetCommandLineArgs();

                log.Info("GetCommandLineArgs: " + (args != null ? string.Join(" ", args) : "[[null]]"));

                // Install and uninstall switches are matched case-insensitively, checked in this
                // order, and end Main at once; on failure the exception goes to stderr and the
                // exit code becomes 1.
                if (args.Any(a => a.EqualsIgnoringCase("/i") || a.EqualsIgnoringCase("/install")))
                {
                    log.Info("Main: InternalInstall.Install();");

                    Console.WriteLine("Регистрация данных для сервера приложений TalbeVia.");

                    try
                    {
                        InternalInstall.Install();
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        Environment.ExitCode = 1;
                    }

                    return;
                }
                if (args.Any(a => a.EqualsIgnoringCase("/u") || a.EqualsIgnoringCase("/uninstall")))
                {
                    log.Info("Main: InternalInstall.UnInstall();");

                    Console.WriteLine("Удаление регистрационных данных для сервера приложений TalbeVia.");

                    try
                    {
                        InternalInstall.UnInstall();
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        Environment.ExitCode = 1;
                    }

                    return;
                }

                {
                    // /noassert makes DebugHelper failures throw instead of prompting, since
                    // nobody may be present to answer an interactive assert.
                    if (args.Any(a => a.EqualsIgnoringCase("/noassert")))
                    {
                        log.Debug("Main. Turn asserts off");
                        DebugHelper.IsInteractive = false;
                        DebugHelper.ExceptionOnFail = true;
                    }

                    log.Info("Main: service.OnStart(null);");
                    // Console mode calls the same OnStart as the service controller, with null
                    // args.
                    service.OnStart(null);

                    Console.WriteLine("Сервер приложений TalbeVia запущен. Нажмите Ctrl+C для выхода.");

                    var cancel = new AutoResetEvent(false);
                    // Ctrl+C stops and disposes the service, then signals the event so the main
                    // thread leaves WaitOne.
                    Console.CancelKeyPress += (sender, e) =>
                    {
                        service.OnStop();
                        service.Dispose();
                        cancel.Set();
                    };

                    cancel.WaitOne();
                }
            }
            else
            {
                log.Info("Main: Run(service);");
                // Blocks until the service controller stops the service.
                ServiceProcess.ServiceBase.Run(service);
            }

            periodicLoggerStatus.Dispose();

            log.Info("Работа сервиса завершена");
        }

        /// <summary>
        /// Raises the pool minimums only when MinThreads is positive, clamped to each maximum:
        /// MinThreads=50 with maxima 32767 and 1000 requests 50 and 50, while MinThreads=2000 would
        /// request 2000 and 1000. SetMinThreads returns false on rejected values, which only
        /// produces a warning.
        /// </summary>
        private static void SetupThreadPool()
        {
            int worker;
            int completion;
            int maxWorker;
            int maxComplete;

            {
                ThreadPool.GetMaxThreads(out maxWorker, out maxComplete);

                int minThreads = AppSettingsHelper.GetAppSettingsInt("MinThreads", 0);

                if (minThreads > 0)
                {
                    worker = Math.Min(minThreads, maxWorker);
                    completion = Math.Min(minThreads, maxComplete);

                    if (!ThreadPool.SetMinThreads(worker, completion))
                    {
                        log.WarnFormat("ThreadPool.SetMinThreads failed. Requested: worker={0} completion={1}", worker, completion);
                    }
                }
            }

            // Re-reads the minimums so the log shows the values actually in force, whether or not
            // they were changed.
            ThreadPool.GetMinThreads(out worker, out completion);
            log.InfoFormat("Worker threads: min={0} max={1}", worker, maxWorker);
            log.InfoFormat("I/O completion threads: min={0} max={1}", completion, maxComplete);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                log.Info("Стартует WCF сервис");
                log.Info("OnStart: args: " + (args != null ? string.Join(" ", args) : "[[null]]"));

                // Closes any hosts left from an earlier start, so a second OnStart replaces them
                // instead of opening duplicates.
                StopServer();
                StopStsServer();

                DorvaDor instance = DorvaDor.CreateInstance();

                // The licence is checked before any host opens; FailFast ends the process at once,
                // skipping the catch block and OnStop.
                if (!instance.LicenceManager.IsServerLicenceValid)
                {
                    log.Error(
                        "Невозможно запустить Сервер Приложений : лицензия отсутствует или время действия лицензии истекло.");

                    Environment.FailFast("Невозможно запустить Сервер Приложений : лицензия отсутствует или время действия лицензии истекло.");
                    return;
                }
                if (ping != null)
                {
                    ping.Start();
                }

                // Passing an instance makes WCF treat it as a singleton, which is the object
                // GetServerInstance and the STS host read back.
                _serviceHost = new ServiceModel.ServiceHost(instance);


                _serviceHost.Open();
                log.Info("WCF сервис запущен");

                if (DorvaDor.RunSTSService)
                {
                    log.Info("Стартует STS сервис");

                    // The STS host is built on the same server object as the main host, so the
                    // token handlers share its ObjectContainer.
                    _stsServiceHost = CreateStsServiceHost((DorvaDor) _serviceHost.SingletonInstance);
                    _stsServiceHost.Open();
                    log.Info("STS сервис запущен");
                }

                log.Info("WCF сервис запущен");

                log.Info("Запускается утилиты для диска");
                // Disk tools start last, only after both hosts opened without throwing.
                StartDiskTools();
                log.Info("Утилиты для диска запущены");
            }
            catch (Exception ex)
            {
                log.Error("OnStart: ", ex);
                // Rethrown after logging so the service controller sees the start as failed.
                throw;
            }
        }

        protected override void OnStop()
        {
            log.Info("Останавливаем утилиты для диска");
            // Disk tools stop first, then the main host, then the STS host.
            StopDiskTools();
            log.Info("Утилиты для диска остановлены");

            log.Info("Останавливается WCF сервис");

            StopServer();
            StopStsServer();

            log.Info("WCF сервис остановлен");
        }

        protected override void OnCustomCommand(int command)
        {
            // Only custom command 129 is handled here; every command, this one included, is then
            // passed to the base implementation.
            if (command == 129)
            {
                string backupRepository = System.Configuration.ConfigurationManager.AppSettings["BackupRepository"];

                string newRepository = System.Configuration.ConfigurationManager.AppSettings["NewRepository"];

                string applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

                // Path.Combine returns backupRepository unchanged when it is an absolute path; the
                // folder is created when missing.
                string backupPath = Path.Combine(applicationBase, backupRepository);
                if (!Directory.Exists(backupPath))
                {
                    Directory.CreateDirectory(backupPath);
                }

                // NewRepository is the whole file suffix, as the repository loader reads it: with
                // "NewRepository.xml" the mask is "*NewRepository.xml", so "ModuleDocsNewRepository.xml"
                // is copied and "SettingsNewRepository.xml" is skipped by the name check below.
                string filter = "*" + newRepository;

                var directory = new DirectoryInfo(applicationBase);

                foreach (FileInfo file in directory.GetFiles(filter))
                {
                    // Only files whose names start with Module or Groups are copied, overwriting
                    // earlier backups of the same name.
                    if (file.Name.StartsWith("Module") || file.Name.StartsWith("Groups"))
                    {
                        file.CopyTo(Path.Combine(backupPath, file.Name), true);
                    }
                }

                // CardConverter.exe is started from the application folder and is not awaited, so
                // the command returns while it runs.
                var proc = new Process
                {
                    StartInfo =
                    {
                        FileName = "CardConverter.exe",
                        WindowStyle = ProcessWindowStyle.Maximized,
                        WorkingDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase
                    }
                };

                proc.Start();
            }

            base.OnCustomCommand(command);
        }


        private ServiceModel.ServiceHost CreateStsServiceHost(DorvaDor appServer)
        {
            // The one certificate serves for token signing, as the configuration's service
            // certificate and as the host's credential.
            var certificate = new X509Certificate2(CertificateUtil.GetSTSCertificate());

            var endpointUserName = AppSettingsHelper.GetAppSettingsString(STSConfigUserNameUriName, null, true);
            var endpointWindows = AppSettingsHelper.GetAppSettingsString(STSConfigWindowsUriName, null, true);

            SigningCredentials signingCredentials =
                new X509SigningCredentials(certificate);

            SecurityTokenServiceConfiguration securityTokenServiceConfiguration =
                new STSConfiguration(endpointWindows, signingCredentials, appServer);

            securityTokenServiceConfiguration.DisableWsdl = true;
            securityTokenServiceConfiguration.ServiceCertificate = certificate;

            // The default handlers are cleared, so the STS accepts and issues only the four token
            // types added below.
            securityTokenServiceConfiguration.SecurityTokenHandlers.Clear();
            securityTokenServiceConfiguration.SecurityTokenHandlers.AddOrReplace(
                new EncryptedSecurityTokenHandler());
            securityTokenServiceConfiguration.SecurityTokenHandlers.AddOrReplace(
                new SamlSecurityTokenHandler());

            // Токен отдаваемый TalbeVia
            securityTokenServiceConfiguration.SecurityTokenHandlers.AddOrReplace(
                new TalbeViaSessionSecurityTokenHandler(appServer.ObjectContainer));
            // Принимаем токен, получаемый при входе через ВИФ.
            securityTokenServiceConfiguration.SecurityTokenHandlers.AddOrReplace(
                new TalbeViaUserNameSecurityTokenHandler(appServer.ObjectContainer));

            var stsServiceHost = new WSTrustServiceHost(securityTokenServiceConfiguration);

            // Both endpoints expose the same WS-Trust 1.3 contract and differ only in binding
            // section and address; STSConfiguration receives the Windows address.
            stsServiceHost.AddServiceEndpoint(
                typeof (IWSTrust13SyncContract),
                new ServiceModel.NetTcpBinding(STSConfigUserNameBindingName),
                endpointUserName);

            stsServiceHost.AddServiceEndpoint(
                typeof (IWSTrust13SyncContract),
                new ServiceModel.NetTcpBinding(STSConfigWindowsBindingName),
                endpointWindows);

            stsServiceHost.Credentials.ServiceCertificate.Certificate = certificate;

            return stsServiceHost;
        }

        /// <summary>
        /// Needs _serviceHost set, since GetServerInstance reads it; a null host makes this a
        /// no-op, so repeated stops are harmless.
        /// </summary>
        private void StopServer()
        {
            if (_serviceHost == null) return;

            var appServer = GetServerInstance();

            if (_serviceHost.State == ServiceModel.CommunicationState.Opened)
            {
                try
                {
                    // Close runs only on an opened host, and a failure is just logged, so the
                    // server object is still disposed below.
                    _serviceHost.Close();
                }
                catch (Exception ex)
                {
                    log.Warn("Ошибка остановки WCF сервиса", ex);
                }
            }

            try
            {
                appServer.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("Ошибка освобождения ресурсов сервиса", ex);
            }
            // Cleared even when Close or Dispose failed, so the next OnStart builds a fresh host.
            _serviceHost = null;

            if (ping != null)
            {
                ping.Stop();
            }
        }

        /// <summary>
        /// Same shape as StopServer but disposes nothing, since the STS host shares the server
        /// object that StopServer disposes.
        /// </summary>
        private void StopStsServer()
        {
            if (_stsServiceHost == null) return;

            if (_stsServiceHost.State == ServiceModel.CommunicationState.Opened)
            {
                try
                {
                    _stsServiceHost.Close();
                }
                catch (Exception ex)
                {
                    log.Warn("Ошибка остановки STS сервиса", ex);
                }
            }

            _stsServiceHost = null;
        }

        void StartDiskTools()
        {
            DiskTools.Configure();

            int keepDays = AppSettingsHelper.GetAppSettingsInt(TemporaryFilesKeepDays, 7);

            // Adds the temp folder to the configuration read from the cleaner: every file matching
            // * in it and its subfolders, with empty folders removed, once older than keepDays.
            DiskCleanerParameters cleanerParameters = DiskTools.Cleaner.Configuration;

            cleanerParameters.Folders.Add(
                new DiskCleanerParameters.Path()
                {
                    Folder = FileUtils.TempPath,
                    KeepDays = keepDays,
                    KeepEmptyDirectories = false,
                    Mask = "*",
                    Recursive = true
                });

            // The cleaner is shut down before Configure so it restarts with the folder list that
            // now includes the temp path.
            DiskTools.Cleaner.Shutdown();

            DiskTools.Cleaner.Configure(cleanerParameters);
        }

        void StopDiskTools()
        {
            try
            {
                // Shutdown errors are logged and not rethrown, so OnStop still goes on to close
                // the WCF hosts.
                DiskTools.Shutdown();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка остановки утилит для диска", ex);
            }
        }

        private DorvaDor GetServerInstance()
        {
            // The cast is valid because OnStart builds the host from a DorvaDor instance.
            var server = (DorvaDor) _serviceHost.SingletonInstance;

            return server;
        }

        static void DumpVersion()
        {
            // Logged at Fatal, the highest log4net level, so the version line is written under any
            // threshold short of OFF.
            log.FatalFormat("Версия приложения: {0}. Имя компьютера: {1}. OS: {2}. .NET {3}. Kernel {4}",
                DorvaDor.BuildVersion,
                Environment.MachineName,
                Environment.OSVersion,
                CommonUtils.GetDotNetVersion(),
                CommonUtils.GetKernelVersion()
            );


            log.InfoFormat("Process ID = {0}", Process.GetCurrentProcess().Id);

            log.InfoFormat("Папка для временных файлов: [{0}]", TalbeVia.CommonTypes.Utils.FileUtils.TempPath);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // IsTerminating says whether the runtime will end the process after this handler; both
            // cases log the build version and exception object.
            if (e.IsTerminating)
            {
                log.Fatal("Необработанная ошибка. Завершение.");
            }
            else
            {
                log.Fatal("Необработанная ошибка. Без завершения.");
            }

            log.Fatal(DorvaDor.BuildVersion);
            log.Fatal(e.ExceptionObject);
        }
    }
}
