using System;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Временные файлы: папка (первая доступная для записи из %TEMP%\TalbeVia, системной временной
	/// папки\TalbeVia, LocalAppData\TalbeVia\Temp, текущая папка\Temp), имена и потоки.
	/// </summary>
	public static class FileUtils
	{
		private const string ProductFolder = "TalbeVia";

		/// <summary> Наибольший размер буфера в памяти для данных известной длины </summary>
		private const int MaxMemoryBuffer = 64 * 1024 * 1024;

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly string prefix = Guid.NewGuid().ToString("N");
		private static int counter;
		private static string tempFolder;

		/// <exception cref="IOException">ни в одну из папок нельзя писать</exception>
		public static string TempPath
		{
			get
			{
				var folder = tempFolder ?? (tempFolder = FindTempPath(0));
				if (folder == null)
					throw new IOException("Временная директория не доступна");
				return folder;
			}
		}

		/// <summary> Папка для файлов, открытых на редактирование (внутри временной папки) </summary>
		public static string EditedFilesPath
		{
			get { return Directory.CreateDirectory(Path.Combine(TempPath, "Edited")).FullName; }
		}

		/// <summary>
		/// Первая папка для временных файлов с путём не длиннее maxPathLen (0 - без ограничения),
		/// в которую удаётся записать файл; null, если такой нет
		/// </summary>
		public static string FindTempPath(int maxPathLen)
		{
			var candidates = new[]
			{
				Path.Combine(Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(), ProductFolder),
				Path.Combine(Path.GetTempPath(), ProductFolder),
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductFolder, "Temp"),
				Path.Combine(Environment.CurrentDirectory, "Temp")
			};
			foreach (var path in candidates)
			{
				if ((maxPathLen <= 0 || path.Length <= maxPathLen) && CanWriteTo(path))
					return path;
			}
			return null;
		}

		public static string GetTempFileName()
		{
			return GetTempFileName(".tmp");
		}

		/// <summary> Уникальное имя файла во временной папке с расширением extension </summary>
		public static string GetTempFileName(string extension)
		{
			var name = Interlocked.Increment(ref counter).ToString("X") + prefix;
			if (!string.IsNullOrEmpty(extension))
				name += extension.StartsWith(".") ? extension : "." + extension;
			return Path.Combine(TempPath, name);
		}

		/// <summary> Новый временный файл для записи и чтения; удаляется при закрытии потока </summary>
		public static Stream GetTempFileStream()
		{
			return new FileStream(GetTempFileName(), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 16384, FileOptions.DeleteOnClose);
		}

		/// <summary> Удаляет файл; ошибка удаления только записывается в лог </summary>
		public static void SafeRemoveFile(string path)
		{
			try
			{
				if (File.Exists(path))
					File.Delete(path);
			}
			catch (Exception ex)
			{
				log.WarnFormat("Не удалось удалить файл [{0}]: {1}", path, ex.Message);
			}
		}

		/// <summary> Удаляет все файлы временной папки, которые не заняты </summary>
		public static void SafeRemoveTemp()
		{
			var folder = tempFolder;
			if (folder == null || !Directory.Exists(folder))
				return;
			foreach (var file in Directory.GetFiles(folder))
				SafeRemoveFile(file);
		}

		/// <summary> Начальный размер буфера в памяти для данных длины length </summary>
		public static int MemoryBufferSize(long length)
		{
			return (int)Math.Max(0, Math.Min(length, MaxMemoryBuffer));
		}

		private static bool CanWriteTo(string path)
		{
			var probe = Path.Combine(path, Guid.NewGuid() + ".txt");
			try
			{
				Directory.CreateDirectory(path);
				File.WriteAllText(probe, "test");
				File.Delete(probe);
				return true;
			}
			catch (Exception ex)
			{
				log.DebugFormat("Нельзя писать в [{0}]: {1}", path, ex.Message);
				return false;
			}
		}
	}
}
