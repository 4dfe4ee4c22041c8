/*
 * Reads the "diskTools" section from the application configuration and converts it into
 * DiskCleanerParameters. It then hands them to one shared cleaner, created lazily and
 * thread-safely on first use of Cleaner. Configure parses and starts cleaning, while Shutdown
 * stops the cleaner. Neither method lets an exception escape. If the section or its diskCleaner
 * element is absent, the parameters have an empty folder list and a one-day period.
 */
namespace TalbeVia.DiskTools
{
	using System;
	using TalbeVia.DiskTools.Configuration;
	using TalbeVia.DiskTools.DiskCleaner;
	using log4net;
	using System.Reflection;

	/// <summary>
	/// Библиотека, обеспечивающая обслуживание дисковой памяти.
	/// </summary>
	public static class DiskTools
	{
		#region Fields

		/// <summary>
		/// Секция конфигурации.
		/// </summary>
		private const string DiskToolConfigSectionName = "diskTools";
		
		/// <summary>
		/// Журнал событий.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Синглтон сервиса очистки памяти.
		/// </summary>
		private static Lazy<IDiskCleaner> _diskCleanerInstance = new Lazy<IDiskCleaner>(() => new DiskCleaner.DiskCleaner(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		#endregion

		#region Properties

		/// <summary>
		/// Сервис очистки памяти.
		/// </summary>
		public static IDiskCleaner Cleaner	{ get { return _diskCleanerInstance.Value; } }

		#endregion

		#region Public interface

		/// <summary>
		/// Сконфигурировать работу библиотеки и активировать её.
		/// </summary>
		public static void Configure()
		{
			_log.Info("Configure. Вход");
			// Errors from parsing, such as a bad scanPeriod string, and from the cleaner's
			// validation of a non-positive period or keepDays are only logged as warnings. The
			// caller cannot tell that cleaning did not start.
			try
			{
				DiskCleanerParameters cleanerConfig = ParseCleanerConfiguration();
				Cleaner.Configure(cleanerConfig);
			}
			catch (Exception ex)
			{
				_log.Warn("Ошибка при попытке запустить процесс очистки файлов", ex);
			}
			_log.Info("Configure. Выход");
		}

		/// <summary>
		/// Отключить все функции библиотеки.
		/// </summary>
		public static void Shutdown()
		{
			_log.Info("Shutdown. Вход");
			try
			{
				Cleaner.Shutdown();
			}
			catch (Exception ex)
			{
				_log.Warn("Ошибка при попытке остановить процесс очистки файлов", ex);
			}
			_log.Info("Shutdown. Выход");
		}

		#endregion

		#region Configuration handling

		/// <summary>
		/// Конфигурация библиотеки.
		/// </summary>
		private static DiskToolsSettings Configuration
		{
			get
			{
				// GetSection yields null when no section with this name is declared. The cast
				// below throws if the section is handled by another type.
				object rv = System.Configuration.ConfigurationManager.GetSection(DiskToolConfigSectionName);
				if (rv == null) _log.Warn("Секция конфигурации DiskTools отсутствует: sectionName=" + DiskToolConfigSectionName);
				return (DiskToolsSettings)rv;
			}
		}

		/// <summary>
		/// Разбор конфигурации.
		/// </summary>
		/// <returns>Структура, содерщая параметры конфигурации.</returns>
		internal static DiskCleanerParameters ParseCleanerConfiguration()
		{
			_log.Info("ParseCleanerConfiguration. Вход");

			IDiskCleaner cleaner = DiskTools.Cleaner;
			DiskToolsSettings root = Configuration;
			if (root == null)
			{
				_log.InfoFormat("ParseCleanerConfiguration. Секция конфигурации отсутствует");
				// With these defaults the cleaner still passes validation and starts its timer,
				// which fires daily but has no folders to clean.
				return new DiskCleanerParameters()
				{
					Folders = new System.Collections.Generic.List<DiskCleanerParameters.Path>(),
					ScanPeriod = TimeSpan.FromDays(1)
				};
			}
			
			DiskCleanerConfigElement config = root.DiskCleaner;
			if (config == null)
			{
				_log.InfoFormat("ParseCleanerConfiguration. Секция конфигурации DiskCleaner отсутствует");
				return new DiskCleanerParameters()
				{
					Folders = new System.Collections.Generic.List<DiskCleanerParameters.Path>(),
					ScanPeriod = TimeSpan.FromDays(1)
				};
			}

			// Получаем значения
			System.Collections.Generic.List<TalbeVia.DiskTools.DiskCleanerParameters.Path> folders = new System.Collections.Generic.List<TalbeVia.DiskTools.DiskCleanerParameters.Path>();

			_log.Info("Читаем настройки");
			foreach (var item in config.Paths)
			{
				PathConfigElement pathConfig = (PathConfigElement)item;
				// Expanding %NAME% tokens lets paths follow the machine, e.g. "%TEMP%\logs"
				// becomes a folder under the temp directory; relative results are later resolved
				// against the assembly's directory.
				string folder = Environment.ExpandEnvironmentVariables(pathConfig.Folder);
				string wildCardMask = Environment.ExpandEnvironmentVariables(pathConfig.Mask);

				folders.Add(new TalbeVia.DiskTools.DiskCleanerParameters.Path()
				{
					Folder = folder,
					KeepDays = pathConfig.KeepDays,
					Mask = wildCardMask,
					Recursive = pathConfig.Recursive,
					KeepEmptyDirectories = pathConfig.KeepEmptyDirectories
				});
			}

			// ScanPeriod comes from TimeSpan.Parse of the stored string; the default "1.0:0:0"
			// parses as one day, zero hours, minutes and seconds.
			DiskCleanerParameters rv = new DiskCleanerParameters()
			{
				ScanPeriod = config.ScanPeriod,
				Folders = folders
			};

			_log.Info("ParseCleanerConfiguration. Выход");
			return rv;
		}
		#endregion
	}
}
