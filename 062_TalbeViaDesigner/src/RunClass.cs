/*
 * Entry point that checks the environment before any UI starts. It sets the Russian UI culture and
 * refuses to start without the executable's .config file or with too little free disk space. It
 * then installs global exception logging and the converter factory, and runs the message loop on
 * Initializer.Context, where startup and login proceed from the splash form. The data manager is
 * disposed whether Run returns or throws.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.GuiBase;
using log4net;
using System.Reflection;
using System.Threading;
using TalbeVia.Designer.DataLayer;
using TalbeVia.SmartForms;

namespace TalbeVia.Designer
{
	/// <summary>
	/// Класс запуска приложения
	/// </summary>
	public class RunClass
	{
		static ILog log	= LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; the drive must have strictly more free space than
        /// this.
        /// </summary>
        private const long MinimalRequiredFreeDiskSpace = 10 * 1024 * 1024;
        
		// The main entry point for the application
		[STAThread]
		static void Main()
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");
			Application.EnableVisualStyles();

            log.Info("Поиск конфигурационного файла");
			// The config file is expected next to the executable as the executable path plus
			// ".config"; without it an error is shown and Main returns before the splash is
			// created.
			if (!File.Exists(Application.ExecutablePath+".config"))
			{
				MessageBox.Show(String.Format("Не найден конфигурационный файл приложения '{0}.config'", Application.ExecutablePath), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

		    // Checks the drive that holds the executable; a failed check, including one where
		    // DriveInfo throws, also exits.
		    if (!CheckDriveSpace(Application.ExecutablePath))
		    {
                MessageBox.Show(String.Format("Недостаточно места на диске для запуска приложения"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            log.Info("Запуск контекста Initializer");
			// Both handlers are attached before Run, so exceptions on the GUI thread and on other
			// threads get logged and flushed.
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		    MemberConverter.factory = new ConverterFactory();
			try
			{
				WinFormsUtils.ForceWinFormsContext();

				// Reading Context here, on the STA main thread, creates the Initializer and the
				// splash form on the thread that runs the message loop.
				Application.Run(Designer.Initializer.Context);
			}
			catch(Exception ex)
			{
				log.Error("Метод Main, ошибка", ex);
				
				// Logged and then rethrown; the finally block below still disposes the data
				// manager.
				throw;
			}
		    finally
		    {
		        ObjectManager.Instance.DataManager.Dispose();
		    }
		}   

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is cast with 'as', so an object that is not an Exception is logged
            // as null.
            log.Error("CurrentDomain_UnhandledException", e.ExceptionObject as Exception);
            LogHelper.Flush();
        }

	    static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
            log.Error("Application_ThreadException", e.Exception);
            LogHelper.Flush();
            // After logging, the GUI-thread exception is passed on to the shared WinForms
            // handling.
            WinFormsUtils.DefaultExceptionHandling(e);
		}

        private static bool CheckDriveSpace(string drivePath)
        {
            try
            {
                // Any exception from DriveInfo or from reading the free space makes the check fail
                // instead of propagating.
                var di = new System.IO.DriveInfo(drivePath);
                return (di.AvailableFreeSpace > MinimalRequiredFreeDiskSpace);
            }
            catch 
            {
                return false;
            }
        }
	}
}
