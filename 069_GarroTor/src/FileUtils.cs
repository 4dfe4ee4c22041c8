/*
 * Picks one writable directory for temporary files and creates unique file names and
 * delete-on-close streams in it. FindTempPath tries a fixed list of candidate directories. It
 * keeps the first one that passes the optional length limit in AcceptPath and the write probe in
 * CanWriteTo. The result is cached in tempFileFolder when the class initialises, and TempPath
 * searches again while the cache is null. GetTempFileName joins an atomic counter and a
 * per-process GUID under TempPath, and the GetTempFileStream overloads open such files so they are
 * deleted on close.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;

namespace GarroTor
{
    /// <summary>
    /// Helper methods for temporary files management
    /// </summary>
    static public class FileUtils {

        /// <summary>
        /// Парамерт подключения для задания временного пути к файлу
        /// </summary>
        private const string TEMP_PATH_CONFIG_NAME = "TempPath";

        /// <summary>
        /// Общая поддиректория поиска временого пути в вараинтах LocalAppData и LocalAppdata
        /// </summary>
        private const string COMMON_TEMP_DIRS = "JALLEVEL\\FenreMex\\Temp";

        /// <summary>
        /// Static initialisers run in textual order, so log must be set before tempFileFolder.
        /// FindTempPath, called for the next field, logs through AcceptPath and CanWriteTo.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This is null when no candidate was writable at class initialisation. TempPath then
        /// retries on access instead of the type initialiser failing.
        /// </summary>
        private static string tempFileFolder = FindTempPath();

        public static string TempPath {
            get {
                string tempFileFolder = FileUtils.tempFileFolder;
                if (tempFileFolder != null) {
                    return tempFileFolder;
                }
                // This is reached only while no directory is cached. A success is stored, so later
                // reads return at once, while a failure throws IOException on every access.
                tempFileFolder = FindTempPath();
                if (tempFileFolder == null) {
                    log.Error("Временная директория не доступна");
                    throw new IOException("Временная директория не доступна");
                }
                return FileUtils.tempFileFolder = tempFileFolder;
            }
            
        }
        /// <summary>
        /// Находим директорию, в которую возможно записать временный фай
        /// Приоритеты:
        /// 1. %TEMP%\FenreMex
        /// 2. системная временная директория\FenreMex
        /// 3. %LocalAppData%\JALLEVEL\FenreMex\Temp
        /// 4. %CommonAppData\JALLEVEL\FenreMex\Temp
        /// 5. {TEMP} в текущей директории
        /// 6. Текущая директория
        /// </summary>
        /// <returns>
        /// temp-директория
        /// </returns>
        public static string FindTempPath() {
            return FindTempPath(0);
        }

        /// <summary>
        /// A maxPathLen of zero or less turns the length check off. The first candidate that passes
        /// both AcceptPath and CanWriteTo is returned, and null means all six failed.
        /// </summary>
        public static string FindTempPath(int maxPathLen) {
            {
                string result = Environment.GetEnvironmentVariable("TEMP");
                if (!String.IsNullOrEmpty(result)) {
                    result = Path.Combine(result, "FenreMex");
                    if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                        return result;
                    }
                }
            }
            {
                string result = Path.GetTempPath();
                result = Path.Combine(result, "FenreMex");
                if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                    return result;
                }
            }
            {
                string result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), COMMON_TEMP_DIRS);
                if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                    return result;
                }
            }
            {
                string result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMMON_TEMP_DIRS);
                if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                    return result;
                }
            }
            {
                string result = Environment.CurrentDirectory;
                result = Path.Combine(result, "Temp");
                if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                    return result;
                }
            }
            {
                string result = Environment.CurrentDirectory;
                if (AcceptPath(result, maxPathLen) && CanWriteTo(result)) {
                    return result;
                }
            }
            return null;
        }

        private static bool AcceptPath(string path, int maxPathLen) {
            // For example, maxPathLen 20 rejects a 25-character path with a warning, while 0
            // accepts any length.
            bool result = maxPathLen <= 0 || path.Length <= maxPathLen;
            if (!result) {
                log.WarnFormat("Длина временного пути [{0}] превышает {1}", path, maxPathLen);
            }
            return result;
        }

        /// <summary>
        /// Генерирует и открывает stream временного файла
        /// </summary>
        /// <param name="tempFileName">generated name of temp file</param>
        /// <returns></returns>
        public static Stream GetTempFileStream(string tempFileName) {
            return GetTempFileStream(tempFileName, false);
        }
        /// <summary>
        /// Генерирует и открывает stream временного файла
        /// </summary>
        /// <param name="tempFileName">generated name of temp file</param>
        /// <param name="readWrite">
        /// true   - stream открывается для записи и чтения
        /// false  - stream открывается только на чтение
        /// </param>
        /// <returns></returns>
        public static Stream GetTempFileStream(string tempFileName, bool readWrite) {
            // A null name means a freshly generated file, so OpenOrCreate is forced even for
            // read-only access. A name supplied and opened read-only must already exist
            // (FileMode.Open).
            bool generatedName = tempFileName == null;
            if (generatedName) {
                tempFileName = GetTempFileName();
            }
            // FileShare.None blocks every other open, and DeleteOnClose removes the file when the
            // stream closes, including a file the caller passed in by name.
            return new FileStream(tempFileName,
                                readWrite || generatedName ? FileMode.OpenOrCreate : FileMode.Open,
                                readWrite ? FileAccess.ReadWrite : FileAccess.Read,
                                FileShare.None, 16384,
                                FileOptions.DeleteOnClose);
        }

        public static Stream GetTempFileStream(byte[] content) {
            var fileName = GetTempFileName();
            // The content is written and the file closed first, then the file is reopened
            // read-only. The returned stream deletes the file when it closes.
            File.WriteAllBytes(fileName, content);
            return GetTempFileStream(fileName);
        }

        /// <summary>
        /// Генерирует имя временного файла
        /// </summary>
        /// <returns></returns>
        public static string GetTempFileName() {
            return GetTempFileName(".tmp ");
        }

        /// <summary>
        /// Thirty-two hex digits, fixed once per process, so two processes that produce the same
        /// counter value still build different names.
        /// </summary>
        private static readonly string prefix = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Генерирует имя временного файла
        /// </summary>
        /// <returns></returns>
        public static string GetTempFileName(string extension)
        {
            var stringBuilder = new StringBuilder(48);

            // Interlocked.Increment returns the new value, so the first name starts with 1. For
            // example, a counter value of 26 with extension "png" gives "1A", then the prefix,
            // then ".png".
            stringBuilder.AppendFormat("{0:X}", Interlocked.Increment(ref counter));
            stringBuilder.Append(prefix);
            if (extension != null)
            {
                // An extension without a leading dot gets one, so "png" and ".png" give the same
                // name; a null extension adds nothing.
                if (!extension.StartsWith(".")) {
                    stringBuilder.Append('.');
                }
                stringBuilder.Append(extension);
            }

            // TempPath throws IOException here when no writable directory can be found.
            return Path.Combine(TempPath, stringBuilder.ToString());
        }

        private static int counter;

        /// <summary>
        /// проверка на возможность записи в указанную директорию
        /// </summary>
        /// <param name="path">путь к директории</param>
        /// <returns></returns>
        private static bool CanWriteTo(string path) {
            string tempFileName = Guid.NewGuid() + ".txt";
            string fileName = Path.Combine(path, tempFileName);

            // Any exception from creating the directory, writing the probe or deleting it makes
            // the directory count as unusable. The exception is logged only at debug level.
            try {
                // A directory created here stays in place even if the write afterwards fails.
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                File.WriteAllText(fileName, "test");
                File.Delete(fileName);
                log.DebugFormat("Успешная запись в [{0}]", path);
                return true;
            }
            catch (Exception e) {
                log.DebugFormat("Нельзя писать в [{0}]: {1}", path, e);
                return false;
            }
        }

        public static long GetFileLength(string filePath) {
            var fileInfo = new FileInfo(filePath);
            // -1 marks a missing file, so callers can tell it apart from an existing empty file of
            // length 0.
            if (!fileInfo.Exists) {
                return -1;
            }
            return fileInfo.Length;
        }
    }
}
