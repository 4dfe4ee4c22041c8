/*
 * Console entry point that stops when more than one matching certificate exists, otherwise runs
 * the installer, and reports the outcome as the process exit code.
 */
using System;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Setup.Certificates
{
	internal class Program
	{
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static int Main(string[] args)
		{
			log4net.Config.XmlConfigurator.Configure();

			_log.Info("Старт");

			try
			{
				int n = CertificateInstaller.GetCertifcatesNumber();
				// Duplicates end with exit code 1; with exactly one match the installer finds it
				// and installs nothing.
				if (n > 1)
				{
					_log.ErrorFormat("Found {0} certificates. Stopped", n);
					Environment.ExitCode = 1;
					return 1;
				}
				CertificateInstaller.CreateAndInstallCerts();

			}
			catch (Exception exception)
			{
				// Any exception ends with exit code 2 after its message is written to stderr.
				Console.Error.WriteLine(exception.Message);
				_log.Error("Завершение с ошибокой. Код возврата 2.", exception);
				Environment.ExitCode = 2;
				return 2;
			}

			_log.Info("Успешное завершение. Код возврата 0.");
			return 0;
		}
	}
}
