/*
 * Implements IIOHelper over System.IO as one shared instance exposed through Instance, taking
 * temporary names from TemporaryFilesManager.
 */
using System.IO;
using System.Reflection;

using log4net;

using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects.Files
{
    internal sealed class IOHelper : IIOHelper
    {
        private IOHelper() { }

        public static IIOHelper Instance { get { return _instance; } }

        public string GetTempFileName()
        {
            return TemporaryFilesManager.GetTempFileName();
        }

        /// <summary>
        /// Returns null for a missing file; the stream shares read access only, so other readers
        /// may open the file but writing and deletion are refused until it is closed.
        /// </summary>
        public Stream OpenFileReadOnly(string fileName)
        {
            if (!File.Exists(fileName)) return null;
            return File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void CopyFile(string sourceName, string targetName)
        {
            // Overwrites an existing target file.
            File.Copy(sourceName, targetName, true);
        }

        public void DeleteFile(string fileName)
        {
            try
            {
                // Only IOException is caught and logged; other exceptions, such as
                // UnauthorizedAccessException, still propagate.
                if (File.Exists(fileName)) File.Delete(fileName);
            }
            catch (IOException e)
            {
                log.Warn("DeleteFile", e);
            }
        }

        public void WriteFileContent(string tempFileName, byte[] bytes)
        {
            // Creates the file or replaces its whole content.
            File.WriteAllBytes(tempFileName, bytes);
        }

        public bool ExistsFile(string tempFileName)
        {
            return File.Exists(tempFileName);
        }

        #region Private

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static IOHelper _instance = new IOHelper();

        #endregion
    }
}
