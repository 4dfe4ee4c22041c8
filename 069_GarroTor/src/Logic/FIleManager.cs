/*
 * Resolves the application's known folders and file names from the FilePath and FileName enums,
 * maps file extensions to FileType values, and copies files. The folder strings are computed once,
 * when the class is first used. GetFileName and Exists build on GetPath and GetName, so every
 * lookup goes through the same folder mapping.
 */
using globalConstants = GarroTor.Logic.ConstValues;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace GarroTor.Logic
{
    public static class FileManager
    {
        public const String JpegExt = "jpeg";
        public const String JpgExt = "jpg";
        #region Fields and properties

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is the same LocalAppData\Jallevel\FenreMex base under which Logger creates its
        /// versioned log folder.
        /// </summary>
        private static readonly String _fenreMexPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Path.Combine("Jallevel", "FenreMex"));

        private static readonly String _myDocsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                                "FenreMex");

        private static readonly String _appPath = Application.StartupPath;

        #endregion Fields and properties

        #region Path and File

        /// <summary>
        /// Unmapped enum values throw NotImplementedException, so a new FileName member needs a
        /// case here before GetFileName or Exists can use it.
        /// </summary>
        private static String GetName(FileName name)
        {
            switch (name)
            {
                case FileName.ProtocolMdb:
                    return "Protocol.mdb";
                case FileName.FenreMexToolBarXml:
                    return "FenreMexToolBar.xml";
                case FileName.FenreMexDocumentGridXml:
                    return "FenreMexDocumentGrid.xml";
                case FileName.GarroTorXml:
                    return "GarroTor.xml";
                case FileName.LDImportDll:
                    return "LDImport.dll";
                default:
                    throw new NotImplementedException();
            }
        }


        public static String GetPath(FilePath path)
        {
            switch (path)
            {
                case FilePath.Application:
                    return _appPath;
                case FilePath.MyDocuments:
                    return _myDocsPath;
                case FilePath.FenreMex:
                    return _fenreMexPath;
                case FilePath.Logs:
                    // Logs sits under the application folder, not under the FenreMex data folder.
                    return Path.Combine(_appPath, path.ToString());
                default:
                    // Any other FilePath is a subfolder named after the enum value, e.g.
                    // LocalAppData\Jallevel\FenreMex\<value>.
                    return Path.Combine(_fenreMexPath, path.ToString());
            }
        }

        /// <summary>
        /// Combines the folder from GetPath with the mapped file name; the file itself need not
        /// exist.
        /// </summary>
        public static String GetFileName(FilePath path, FileName name)
        {
            return GetFileName(path, GetName(name));
        }

        public static String GetFileName(FilePath path, String name)
        {
            return Path.Combine(GetPath(path), name);
        }

        public static Boolean Exists(FilePath path, FileName name)
        {
            return File.Exists(GetFileName(path, name));
        }

        /// <summary>
        /// Creates the folder along with any missing parents. Unlike Logger.EnsureDirectory,
        /// failures are not caught and reach the caller.
        /// </summary>
        public static void EnsurePath(FilePath path)
        {
            var sPath = GetPath(path);
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
        }

        #endregion Path and File

        #region File type

        /// <summary>
        /// A name without an extension yields an empty extension, which Enum.Parse rejects, so the
        /// result is null.
        /// </summary>
        public static FileType? GetFileTypeByName(String fileName)
        {
            if (!String.IsNullOrEmpty(fileName))
            {
                return GetFileTypeByExt(Path.GetExtension(fileName));
            }
            return null;
        }

        /// <summary>
        /// Leading dots are trimmed and "jpeg" is folded into "jpg", so ".JPEG" is parsed as "jpg"
        /// ignoring case. Null input, unknown extensions and any parse error are swallowed and give
        /// null.
        /// </summary>
        public static FileType? GetFileTypeByExt(String fileExt)
        {
            String ext;
            try
            {
                ext = fileExt.TrimStart(new char[] { '.' });

                switch (ext.ToLower())
                {
                    case JpegExt:
                        ext = JpgExt; break;
                }

                return (FileType)Enum.Parse(typeof(FileType), ext, true);
            }
            catch
            {
            }

            return null;
        }

        #endregion File type
        #region CopyFile

        /// <summary>
        /// Returns false when the source is missing or the copy throws, and the exception is
        /// logged. An existing destination is overwritten, and true means the destination exists
        /// afterwards.
        /// </summary>
        public static Boolean CopyFile(String FilePath1, String FilePath2)
        {
            log.Info("Метод CopyFile");
            var result = false;
            try
            {
                if (File.Exists(FilePath1))
                {
                    File.Copy(FilePath1, FilePath2, true);
                    result = File.Exists(FilePath2);
                }
            }
            catch (Exception exc)
            {
                log.Error("", exc);
                result = false;
            }
            return result;
        }
        #endregion CopyFile
    }
}
