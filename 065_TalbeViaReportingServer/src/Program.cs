using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using log4net;
using TalbeVia.CommonTypes.Utils;

// log4net reads its settings from the program's .config.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace TalbeVia.Reporting.Server
{
    /// <summary>
    /// Start of the reporting server: hosts ElbeRen on the endpoints of the .config until its Exit.
    /// </summary>
    public static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void Main()
        {
            log.InfoFormat("Запускается сервер отчетов. {0}", CommonUtils.GetAssemblyBuildVersion(typeof(Program).Assembly));
            ElbeRen service;
            ServiceHost host;
            try
            {
                service = ElbeRen.CreateInstance();
                host = Open(service);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка запуска сервера отчетов. Выход", ex);
                Environment.ExitCode = 1;
                return;
            }
            // Runs until Exit ends the server's context. Under Mono, Application.Run(service.Context) needs an X
            // display and does not end when the context is exited from a call's thread, so this waits for ThreadExit.
            var exited = new ManualResetEvent(false);
            service.Context.ThreadExit += (sender, e) => exited.Set();
            exited.WaitOne();
            host.Close();
            log.Info("Сервер отчетов остановлен");
        }

        /// <summary>
        /// Opens a host over the server with the endpoints its .config gives.
        /// </summary>
        public static ServiceHost Open(ElbeRen service)
        {
            var host = new ServiceHost(service);
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                log.InfoFormat("Сервер отчетов слушает {0}", endpoint.Address);
            return host;
        }
    }
}
