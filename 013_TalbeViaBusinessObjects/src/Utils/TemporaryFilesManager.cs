using System;
using System.IO;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Builds temporary file names whose full path stays within MaxTempFilePathLength (250), adding
	/// a "~N" suffix when a name is taken or too long.
	/// </summary>
	public static class TemporaryFilesManager
	{
		/// <summary>
		/// Максимальная длина полного пути к временному файлу
		/// </summary>
		private const int MaxTempFilePathLength = 250;
		/// <summary>
		/// Именной разделитель
		/// </summary>
		private const string LimitSign = "~";
		private static readonly ILog log;

		/// <summary>
		/// Runs once on first use; if it throws, every later access to this class fails with
		/// TypeInitializationException.
		/// </summary>
		static TemporaryFilesManager()
		{
			log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

			// The path is searched with the same length limit so that room remains for the file
			// name.
			TempPath = FileUtils.FindTempPath(MaxTempFilePathLength);
			log.InfoFormat("Папка с временными файлами: [{0}]", TempPath);

			if (TempPath == null)
			{
				throw new BusinessLayerException(log, "Не найден подходящий путь для временных файлов");
			}
			// A folder already longer than the limit leaves no room for any file name.
			if (TempPath.Length > MaxTempFilePathLength)
			{
				log.FatalFormat("Длинный путь (>{0}) ко временным файлам: [{1}]", MaxTempFilePathLength, TempPath);
				throw new BusinessLayerException(log, "Слишком длинный путь ко временным файлам");
			}
		}

		public static string TempPath { get; private set; }

		/// <summary>
		/// Создаёт файл во временной папке
		/// </summary>
		/// <param name="name">Имя временного файла (если полный путь,
		/// то его размер может быть урезан)</param>
		/// <returns>Поток временного файла</returns>
		public static FileStream CreateTempFile(string name)
		{
			log.DebugFormat("Метод CreateTempFile, вход. name = '{0}'", name);

			name = CreateTempFileName(name);

			log.DebugFormat("Метод CreateTempFile, выход. name = [{0}]", name);
			return File.Create(name);
		}

		/// <summary>
		/// Создаёт имя файла во временной папке
		/// </summary>
		/// <param name="name">Имя временного файла (если полный путь,
		/// то его размер может быть урезан)</param>
		/// <returns>Полное имя временного файла</returns>
		public static string CreateTempFileName(string name)
		{
			// Cuts overlong input before escaping, keeping the extension. A 40-character temp
			// folder leaves 210 characters for the name including its extension.
			if (name.Length >= MaxTempFilePathLength)
			{
				name = MakeShortName(name, TempPath.Length);
			}
			name = Path.Combine(TempPath, StringUtils.EscapeFileName(name));
			// Names still too long or already present get numbered variants ~1 to ~9999; the first
			// free one wins.
			if (name.Length > MaxTempFilePathLength || File.Exists(name))
			{
				for (int i = 1; i <= 9999; i++)
				{
					string temp = MakeShortFullName(name, i);
					if (File.Exists(temp)) continue;
					name = temp;
					break;
				}
				// Every numbered variant exists, so the name cannot be made unique.
				if (File.Exists(name))
				{
					throw new Exception("Слишком много временных файлов");
				}
			}
			return name;
		}

        /// <summary>
        /// Создаёт имя файла во временной папке
        /// </summary>
        /// <param name="getName">Функция формирования временного имени</param>
        /// <param name="tempPath">Папка, в которой будет создаваться временный файл (если не задана, используется TempPath)</param>
        /// <returns>Имя временного файла. (имя урезается и добавляется номер для уникальности по некоторому условию)</returns>
        public static string CreateTempFileName(Func<int, string> getName, string tempPath)
        {
            return CreateTempFileName(getName, tempPath, false);
        }

        /// <summary>
        /// Создаёт имя файла во временной папке
        /// </summary>
        /// <param name="getName">Функция формирования временного имени</param>
        /// <param name="tempPath">Папка, в которой будет создаваться временный файл (если не задана, используется TempPath)</param>
        /// <param name="withoutNumber">true - временное имя без номера</param>
        /// <returns>Имя временного файла. (имя урезается и добавляется номер для уникальности по некоторому условию)</returns>
        public static string CreateTempFileName(Func<int, string> getName, string tempPath, bool withoutNumber)
        {
            string name = MakeShortFullName(getName, 0, tempPath, withoutNumber);
            // With withoutNumber set, a long or existing name is returned unchanged, so the caller
            // must handle collisions.
            if (name.Length > MaxTempFilePathLength || File.Exists(name))
            {
                if (!withoutNumber)
                {
                    for (int i = 1; i <= 9999; i++)
                    {
                        string temp = MakeShortFullName(getName, i, tempPath, false);
                        if (File.Exists(temp)) continue;
                        name = temp;
                        break;
                    }
                    if (File.Exists(name)) throw new Exception("Слишком много временных файлов");
                }
            }
		    return name;
        }

		/// <summary>
		/// Получает имя временного файла (без пути)
		/// </summary>
		/// <returns>Имя временного файла</returns>
		public static string GetTempFileName()
		{
			return FileUtils.GetTempFileName();
		}

		/// <summary>
		/// Удаление временных файлов
		/// </summary>
		public static void RemoveAll()
		{
			FileUtils.SafeRemoveTemp();
		}

		private static void RemoveReadOnly(string path)
		{
			if (!Directory.Exists(path)) return;
			foreach (string file in Directory.GetFiles(path))
			{
				File.SetAttributes(file, FileAttributes.Normal);
			}
			foreach (string dir in Directory.GetDirectories(path))
			{
				RemoveReadOnly(dir);
			}
		}

		private static string MakeShortName(string fileName, int tempPathLength)
		{
			string exten = Path.GetExtension(fileName);
			// Throws ArgumentOutOfRangeException if the extension is longer than the room left
			// after the folder.
			return fileName.Substring(0,
				MaxTempFilePathLength - tempPathLength - exten.Length) + exten;
		}

		/// <summary>
		/// Возвращает имя длиной не больше MaxTempFilePathLength.
		/// Входное имя при необходимости обрезается, к нему присоединяются
		/// сепаратор и номер i.
		/// </summary>
		/// <param name="fullName">Исходное имя файла</param>
		/// <param name="i">Номер для придания уникальности</param>
		/// <returns>Сокращённый вариант имени файла</returns>
		private static string MakeShortFullName(string fullName, int i)
		{
			string existedpart = Path.GetDirectoryName(fullName);
			// A bare root such as "C:\" has no directory part, so the root itself is used as the
			// prefix.
			if (existedpart == string.Empty) existedpart = Path.GetPathRoot(fullName);
			else existedpart = existedpart + Path.DirectorySeparatorChar;
			string extension = Path.GetExtension(fullName);
			// Room for the base name: 250 minus folder, "~", digits of i and extension. A
			// 100-character folder, i = 12 and ".txt" leave 250-100-1-2-4 = 143.
			int count = MaxTempFilePathLength - existedpart.Length - LimitSign.Length -
				i.ToString().Length - extension.Length;
			// Zero or less means even an empty base name cannot fit.
			if (count <= 0) throw new Exception("Слишком длинное имя временного файла");
			string filename = Path.GetFileNameWithoutExtension(fullName);
			if (count <= filename.Length) filename = filename.Substring(0, count);
			return existedpart + filename + LimitSign + i + extension;
		}

        private static string MakeShortFullName(Func<int, string> getName, int i, string tempPath, bool withoutNumber)
        {
            // An empty tempPath falls back to TempPath.
            var existedPart = string.IsNullOrEmpty(tempPath) ? TempPath : tempPath;

            if (Directory.Exists(existedPart))
            {
                var temporaryDirectory = new DirectoryInfo(existedPart);

                // Normalises an existing folder to its absolute path so the length check uses the
                // real length.
                existedPart = temporaryDirectory.FullName;
            }

		    string fullName = StringUtils.EscapeFileName(getName(0));
            var existedFullName = Path.Combine(existedPart, fullName);

		    // Reserves room for the "~" even when i is 0. With i = 15 it reserves 3 characters.
		    int temporaryNumberPartialLength = i > 0 ? LimitSign.Length + i.ToString().Length : LimitSign.Length;

			if (existedFullName.Length + temporaryNumberPartialLength > MaxTempFilePathLength)
            {
				// getName receives the number of characters to drop. A 245-character path with 3
				// reserved gets 248-250 = -2; 260 with 3 gets 13.
				fullName = StringUtils.EscapeFileName(getName(existedFullName.Length + temporaryNumberPartialLength - MaxTempFilePathLength));
                existedFullName = string.IsNullOrEmpty(fullName)
                    ? String.Empty
                    : Path.Combine(existedPart, fullName);
            }
            // An empty result from getName means the name cannot be shortened enough.
            if (String.IsNullOrEmpty(existedFullName))
            {
                throw new PathTooLongException("Слишком длинное имя временного файла");
            }

            existedPart = Path.GetDirectoryName(existedFullName);
            if (existedPart == String.Empty)
                existedPart = Path.GetPathRoot(existedFullName);
            else
                existedPart = existedPart + Path.DirectorySeparatorChar;

            string extension = Path.GetExtension(existedFullName);
            string baseName = Path.GetFileNameWithoutExtension(existedFullName);

            // Only the file name from getName is kept; the directory comes from the resolved
            // folder.
            return withoutNumber ? existedPart + baseName + extension : existedPart + baseName + LimitSign + i + extension;
        }
    }
}
