/*
 * Starts and stops the web service's background work with the ASP.NET application lifetime.
 * Application_Start configures log4net, starts the disk tools and writes the build version once.
 * It then creates four periodic tasks: an hourly version dump, a log flush task, a file cleanup
 * task and a one-minute session ping. Application_End reverses this: it stops the disk tools,
 * disposes each task and closes the service session once its ping timer is gone. The other event
 * handlers are empty.
 */
using System;
using System.Web;

using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DiskTools;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Utils;

namespace TalbeVia.WebService
{
   /// <summary>
   /// Global application
   /// </summary>
   public class Global : System.Web.HttpApplication
   {
      static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

      private IPeriodicTimerTask _task;
      private IPeriodicTimerTask _flushTask;
      private IPeriodicTimerTask _fileCleanup;
      private IPeriodicTimerTask _pingSession;

      /// <summary>
      /// On application start
      /// </summary>
      protected void Application_Start(object sender, EventArgs e)
      {
         // Runs first, so every later log call during startup, including the disk tools messages,
         // goes through the configured appenders.
         log4net.Config.XmlConfigurator.Configure(); 

         log.Info("Запускается утилиты для диска");
         StartDiskTools();
         log.Info("Утилиты для диска запущены");
         
         DumpVersion();

         // Each task is created only when its field is null, and Application_End sets the fields
         // back to null, so starting again on the same instance does not stack duplicate timers.
         if (_task == null)
            _task = TimerUtils.StartPeriodicTask(TimeSpan.FromHours(1), () => DumpVersion());

         if (_flushTask == null)
            _flushTask = LogHelper.CreateFlushLogTask();

         if (_fileCleanup == null)
            _fileCleanup = FileHelper.CreateCleanupTask();

         // Pings the shared service session every minute; that session is closed in
         // Application_End.
         if (_pingSession == null)
            _pingSession = TimerUtils.StartPeriodicTask(TimeSpan.FromMinutes(1), () => ServiceContext.Instance.PingSession());

      }

      /// <summary>
      /// On session start
      /// </summary>
      protected void Session_Start(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// BeginRequest
      /// </summary>
      protected void Application_BeginRequest(Object sender, EventArgs e)
      {
      }

      /// <summary>
      /// AuthenticateRequest
      /// </summary>
      protected void Application_AuthenticateRequest(Object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Application error
      /// </summary>
      protected void Application_Error(Object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Session end
      /// </summary>
      protected void Session_End(Object sender, EventArgs e) 
      {
      }

      /// <summary>
      /// Application end
      /// </summary>
      protected void Application_End(Object sender, EventArgs e)
      {
         log.Info("Останавливаем утилиты для диска");
         StopDiskTools();
         log.Info("Утилиты для диска остановлены");

         // The ping timer is disposed before CloseSession is called, and CloseSession runs only
         // when a ping task existed.
         if (_pingSession != null)
         {
            _pingSession.Dispose();
            _pingSession = null;
            ServiceContext.Instance.CloseSession();
         }

         if (_task != null)
         {
            _task.Dispose();
            _task = null;
         }
         if (_flushTask != null)
         {
            _flushTask.Dispose();
            _flushTask = null;
         }
         if (_fileCleanup != null)
         {
            _fileCleanup.Dispose();
            _fileCleanup = null;
         }
      }

      /// <summary>
      /// Failures are logged and swallowed, so a disk tools error does not stop the rest of
      /// Application_Start; StopDiskTools likewise lets Application_End go on to dispose the tasks.
      /// </summary>
      private void StartDiskTools()
      {
         try
         {
            DiskTools.DiskTools.Configure();
         }
         catch (Exception e)
         {
            log.Error("Ошибка при старте утилит для диска", e);
         }
      }

      private void StopDiskTools()
      {
         try
         {
            DiskTools.DiskTools.Shutdown();
         }
         catch (Exception e)
         {
            log.Error("Ошибка остановки утилит для диска", e);
         }
      }

      /// <summary>
      /// Logged at Fatal, log4net's highest standard level, so the version and machine name line is
      /// kept under any lower threshold.
      /// </summary>
      private void DumpVersion()
      {
         log.FatalFormat("Версия приложения: {0}. Имя компьютера: {1}.", PortalUtils.BuildVersion, Environment.MachineName);
      }
   }
}
