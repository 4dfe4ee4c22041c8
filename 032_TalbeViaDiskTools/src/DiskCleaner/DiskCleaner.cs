namespace TalbeVia.DiskTools.DiskCleaner
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading;
	using System.IO;
	using TalbeVia.DiskTools;
	using log4net;

	/// <summary>
	/// Сервис очистки памяти.
	/// </summary>
	public class DiskCleaner: IDiskCleaner
	{
		#region Fields

		/// <summary>
		/// Журнал событий.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Properties

		/// <summary>
		/// Конфигурация, определяющая активное задание.
		/// </summary>
		internal DiskCleanerParameters ActiveConfiguration { get; set; }

		/// <summary>
		/// Таймер, инциализирующий запуск очистки.
		/// </summary>
		private Timer Scheduler { get; set; }

		#endregion

		#region Public interface

		/// <summary>
		/// Запоминает параметры сервиса и запускает его.
		/// </summary>
		/// <param name="config">Параметры сервиса.</param>
		public void Configure(DiskCleanerParameters config)
		{
			_log.Info("Configure. Вход");
			// All state changes lock on this instance, so Configure, Shutdown and the
			// Configuration getter do not see a half-replaced timer or configuration.
			lock (this)
			{
				// Создаём копию
				ActiveConfiguration = (DiskCleanerParameters)config.Clone();

				// Проверяем параметры
				if (ActiveConfiguration.ScanPeriod <= TimeSpan.Zero) throw new ArgumentException("Частота сканирования долна быть положительной величиной");
				// KeepDays must be at least 1; a zero or negative value would make every file
				// older than the cutoff and so due for deletion. A null entry in Folders throws
				// here.
				ActiveConfiguration.Folders.ForEach(x => { if (!(x.KeepDays > 0)) throw new ArgumentException("Количество дней должно быть положительно"); });

				// Runs inside the lock; the lock is reentrant, so StartCleaningTask can take it
				// again on the same thread.
				StartCleaningTask();
			}
			_log.Info("Configure. Выход");
		}

		/// <summary>
		/// Останавливает сервис, если тот был активирован.
		/// </summary>
		public void Shutdown()
		{
			_log.Info("Shutdown. Вход");
			lock (this)
			{
				if (Scheduler != null)
					StopCleaningTask();
				else
					_log.Warn("Нету активного задания");
			}
			_log.Info("Shutdown. Выход");
		}

		/// <summary>
		/// Конфигуация сервиса.
		/// </summary>
		public DiskCleanerParameters Configuration
		{
			get
			{
				// Hands out a clone, so a caller cannot change the settings the running timer
				// uses.
				lock(this)
				return (ActiveConfiguration == null) ? null : (DiskCleanerParameters)ActiveConfiguration.Clone();
			}
		}

		#endregion

		#region Private infrastructure

		/// <summary>
		/// Останавливает работу планировщика и сбрасывает все настройки.
		/// </summary>
		protected internal virtual void StopCleaningTask()
		{
			_log.Info("StopCleaningTask. Вход");
			lock(this)
			{
				if (Scheduler == null)
				{
					_log.Info("Нету активного задания.");
					return;
				}
				// Disposing the timer stops further ticks, but a callback already running keeps
				// its own context and runs to the end.
				Scheduler.Dispose();
				Scheduler = null;
			}
			_log.Info("StopCleaningTask. Выход");
		}
		
		/// <summary>
		/// Запускает чистку с текущей конфигурацией.
		/// </summary>
		/// <returns>Созданный контекст задания.</returns>
		protected internal virtual TaskContext StartCleaningTask()
		{
			_log.Info("StartCleaningTask. Вход");

			TaskContext context;
			DiskCleanerParameters cfg;
			lock(this)
			{
				// Only one timer exists at a time; a repeated Configure replaces the old task
				// instead of adding a second one.
				if (Scheduler != null)
				{
					_log.Info("Задание уже существует. Оно будет остановлено и вместо него запущено новое.");
					StopCleaningTask();
				}

				// Создаём и копируем параметры задания
				cfg = (DiskCleanerParameters)ActiveConfiguration.Clone();
				_log.Info("Запускается задание с конфигурацией: " + cfg);

				// Создаём контекст задания
				context = new TaskContext()
					{
						Parameters = cfg
					};

				// Создаём планировщик
				Scheduler = new Timer(CleanTaskCallback, context, ActiveConfiguration.ScanPeriod, ActiveConfiguration.ScanPeriod);
			}

			_log.Info("StartCleaningTask. Выход");
			return context;
		}

		/// <summary>
		/// Получает список файлов, соответствующих указанному критерию.
		/// </summary>
		/// <param name="rootFolder">Коревая папка сканирования.</param>
		/// <param name="nameWildCard">Маска сканирования.</param>
		/// <param name="keepDays">Сколько дней сохранять файлы с момента последней записи.</param>
		/// <param name="withRecursion">Получать ли файлы из вложенных папок.</param>
		/// <returns>Список удовлетворяющих критерию файлов.</returns>
		protected internal virtual IEnumerable<FileInfo> GetFileList(string rootFolder, string nameWildCard, int keepDays, bool withRecursion)
		{
			_log.InfoFormat("GetFileList. Вход. rootFolder={0}, wildCard={1}, keepDays={2}, withRecursion={3}", rootFolder, nameWildCard, keepDays, withRecursion);
			
			// Если путь неабсолютный, то сделаем его таковым относительно местоположения библиотеки
			string absolutePath = rootFolder;
			// A relative folder is resolved against the directory of the entry assembly, not the
			// current working directory. When there is no entry assembly, as in some hosts, the
			// library's own assembly is used.
			if (!System.IO.Path.IsPathRooted(rootFolder))
			{
				Assembly assembly = Assembly.GetEntryAssembly();
				if (assembly == null)
				{
					_log.Warn("Входная сборка не найдена");
					assembly = Assembly.GetExecutingAssembly();
				}
				string baseDirectory = System.IO.Path.GetDirectoryName(assembly.Location);
				absolutePath = System.IO.Path.Combine(baseDirectory, rootFolder);
				_log.InfoFormat("Указанный путь является относительным и будет преобразован в абсолютный: absolutePath={0}, baseDirectory={1}", absolutePath, baseDirectory);
			}

			List<FileInfo> outputFiles = new List<FileInfo>();
			
			// Throws when the folder does not exist or cannot be read; the caller catches this and
			// skips only that group.
			string[] masterList = Directory.GetFiles(absolutePath, nameWildCard, withRecursion ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
			_log.DebugFormat("Список неотфильтрованных по времени изменения файлов содержит {0} элементов", masterList.Length);

			// Example: with keepDays = 7 at noon on the 10th, the cutoff is noon on the 3rd; a
			// file last written exactly at the cutoff is kept. Local time is used on both sides.
			DateTime deathTimeLine = DateTime.Now.Subtract(TimeSpan.FromDays(keepDays));
			for (int curInd = 0; curInd < masterList.Length; curInd++)
			{
				FileInfo curFileInfo = new FileInfo(masterList[curInd]);

				// Если файл был записан позже, то оставляем его
				if (curFileInfo.LastWriteTime >= deathTimeLine)
					continue;

				outputFiles.Add(curFileInfo);
			}

			_log.Info("GetFileList. Выход");
			return outputFiles;
		}

		/// <summary>
		/// Обработчик сработавшего таймера очистки.
		/// </summary>
		protected internal virtual void CleanTaskCallback(object state)
		{
			_log.Info("CleanTaskCallback. Вход");

			// Проверка корректности аргумента
			TaskContext context = state as TaskContext;
			// This exception is thrown on a thread-pool timer thread, not to the code that
			// configured the cleaner.
			if (context == null) throw new ArgumentException("Аргумент дожен быть типа " + typeof(TaskContext).Name);

			int totalFound = 0;
			int totalRemoved = 0;
			int totalDirsFound = 0;
			int totalDirsRemoved = 0;

			foreach (TalbeVia.DiskTools.DiskCleanerParameters.Path item in context.Parameters.Folders)
			{
				_log.Info("Очищаем группу файлов: " + item);

				IEnumerable<FileInfo> deleteList;
				try
				{
					deleteList = GetFileList(item.Folder, item.Mask, item.KeepDays, item.Recursive);
				}
				catch (Exception ex)
				{
					// A failed listing skips only this group; the other groups are still cleaned
					// in the same tick.
					_log.Warn("Не удалось получить список файлов группы", ex);
					continue;
				}
								
				int groudFound = 0;
				int groupRemoved = 0;
				foreach (var file in deleteList)
				{
					groudFound++;
					totalFound++;

					// A failed delete is counted as found but not removed, so the group summary is
					// logged as a warning.
					if (SafeRemoveFile(file))
					{
						groupRemoved++;
						totalRemoved++;
					}
				}
				string message = string.Format("Удалено {0} из {1} запланированных файлов в группе", groupRemoved, groudFound);
				if (groudFound == groupRemoved)
					_log.Info(message);
				else
					_log.Warn(message);

				// Удаляем пустые директории, если это необходимо
				if (!item.KeepEmptyDirectories && item.Recursive)
				{
					_log.Debug("Удаляем пустые директории группы: " + item);
					try
					{
						// A relative item.Folder is resolved against the assembly directory, the
						// same way GetFileList resolves it.
						string rootPath = item.Folder;
						if (!System.IO.Path.IsPathRooted(rootPath))
						{
							Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
							rootPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assembly.Location), rootPath);
						}
						DirectoryInfo rootDir = new DirectoryInfo(rootPath);
						int founded;
						int removed;
						// false keeps the configured root folder itself even when it is empty;
						// only folders below it are removed.
						RemoveEmptyDirectoriesRecursive(rootDir, false, out founded, out removed);

						message = string.Format("Удалено {0} из {1} пустых директорий в группе", removed, founded);
						if (founded == removed)
							_log.Info(message);
						else
							_log.Warn(message);

						totalDirsFound += founded;
						totalDirsRemoved += removed;
					}
					catch (Exception ex)
					{
						_log.Warn("Ошибка при удалении пустых директорий в группе: " + item, ex);
						continue;
					}
				}
			}

			_log.InfoFormat("Удалено {0} из {1} запланированных файлов", totalRemoved, totalFound);
			_log.InfoFormat("Удалено {0} из {1} запланированных директорий", totalDirsRemoved, totalDirsFound);

			_log.Info("CleanTaskCallback. Выход");
		}

		/// <summary>
		/// Пытается удалить файл и, если файл "только для чтения", то снимает этот атрибут.
		/// </summary>
		/// <param name="file">Удаляемый файл.</param>
		/// <returns>True - удачное удаление, false - что-то пошло не так.</returns>
		protected internal virtual bool SafeRemoveFile(FileInfo file)
		{
			try
			{
				String fileName = file.FullName;
				_log.DebugFormat("SafeRemoveFile. Вход. file={0}", fileName);
				if (!File.Exists(fileName))
				{
					_log.WarnFormat("SafeRemoveFile. Файл не существует. file={0}", fileName);
					// A file that has already gone counts as removed, so a race with another
					// deleter is not reported as a failure.
					return true;
				}

				// Снимаем атрибут "только для чтения"
				if (File.GetAttributes(fileName).HasFlag(FileAttributes.ReadOnly))
					File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);

				// Удаляем файл
				File.Delete(fileName);

				_log.Debug("SafeRemoveFile. Выход");
				return true;
			}
			catch (Exception ex)
			{
				_log.WarnFormat("SafeRemoveFile. file=[{0}]. {1}", file.FullName, ex);
				return false;
			}
		}

		/// <summary>
		/// Пытается удалить пустые директории.
		/// </summary>
		/// <param name="directory">Удаляемая директория.</param>
		/// <param name="removeItself">Удалять ли эту директорию или только её пустые потомки</param>
		/// <param name="founded">Количество найденных директорий.</param>
		/// <param name="removed">Количество удалённых директорий.</param>
		protected internal virtual void RemoveEmptyDirectoriesRecursive(DirectoryInfo directory, bool removeItself, out int founded, out int removed)
		{
			_log.DebugFormat("RemoveEmptyDirectoriesRecursive. Вход. directory={0}", directory.FullName);

			founded = 0;
			removed = 0;
			DirectoryInfo[] subDirs;
			try
			{
				subDirs = directory.GetDirectories();
			}
			catch (Exception ex)
			{
				// Ошибка при получении списка поддиректорий
				_log.Warn("Ошибка при попытке получить список подпапок: directory=" + directory.FullName, ex);
				return;
			}

			// Проходим вглубь, основательно подчищая
			foreach (DirectoryInfo subDir in subDirs)
			{
				int subDirFounded;
				int subDirRemoved;
				// Children go first, so a parent that only held empty subfolders is empty by the
				// time its own check runs.
				RemoveEmptyDirectoriesRecursive(subDir, true, out subDirFounded, out subDirRemoved);

				founded += subDirFounded;
				removed += subDirRemoved;
			}

			// Самоудаляемся, если это необходимо и позволительно
			bool needRemoveThisDir = removeItself;
			if (removeItself)
			{
				try
				{
					// Если есть файлы, то директорию нельзя удалить
					if (directory.GetFiles().Length > 0)
					{
						_log.Debug("Директория содержит файлы: directory=" + directory.FullName);
						needRemoveThisDir = false;
					}
					// Если есть поддиректории, то директорию тоже нельзя удалить
					else if (directory.GetDirectories().Length > 0)
					{
						_log.Debug("Директория содержит поддиректории: directory=" + directory.FullName);
						needRemoveThisDir = false;
					}
				}
				catch (Exception ex)
				{
					// Ошибка при получении списка поддиректорий или файлов
					_log.Warn("Ошибка при попытке получить список подпапок или файлов: directory=" + directory.FullName, ex);
					// On a failed listing the folder is left alone, but the counts from its
					// children are kept.
					return;
				}
			}

			// Удаляем директорию
			if (needRemoveThisDir)
			{
				founded += 1;
				if (SafeRemoveDirectory(directory))
					removed += 1;
			}
			_log.DebugFormat("RemoveEmptyDirectoriesRecursive. Выход. directory={0}", directory.FullName);
		}

		/// <summary>
		/// Пытается удалить пустую директорию.
		/// </summary>
		/// <param name="directory">Удаляемая директория.</param>
		/// <returns>True - удачное удаление, false - что-то пошло не так.</returns>
		protected virtual bool SafeRemoveDirectory(DirectoryInfo directory)
		{
			try
			{
				string path = directory.FullName;
				_log.DebugFormat("SafeRemoveDirectory. Вход. directory={0}", path);
				if (!directory.Exists)
					return true;

				// The false argument means a folder that gained content after the check is not
				// deleted; the call throws and the failure is counted.
				Directory.Delete(path, false);

				_log.Debug("SafeRemoveDirectory. Выход.");
			}
			catch (Exception ex)
			{
				_log.Error("Ошибка при попытке удалить директорию: directory=" + directory.FullName, ex);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Контекст события очистки.
		/// </summary>
		protected internal class TaskContext
		{
			#region Fields

			/// <summary>
			/// Параметры задания.
			/// </summary>
			private DiskCleanerParameters _parameters;

			#endregion

			#region Properties

			/// <summary>
			/// Параметры задания.
			/// </summary>
			public DiskCleanerParameters Parameters
			{
				get { return this._parameters; }
				set { this._parameters = value; }
			}

			#endregion
		}

		#endregion
	}
}
