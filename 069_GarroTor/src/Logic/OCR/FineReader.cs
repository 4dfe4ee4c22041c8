using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using log4net;

namespace GarroTor.Logic.OCR
{
    /// <summary>
    /// Утилита для определения пути к FineReader
    /// в реестре Windows.
    /// </summary>
    /// <remarks>
    /// <para>класс FineReader содержит статические методы, определяющие путь к системе OCR FineReader.</para>
    /// </remarks>
    public class FineReader
    {
        /// <summary>
        /// Logs to a named log4net repository, which must be configured for the messages to appear.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Возвращает местоположение FineReader
        /// </summary>
        /// <remarks>
        /// <para>метод GetFineReaderPath возвращает путь к системе OCR FineReader.</para>
        /// </remarks>
        public static string GetFineReaderPath()
        {
            log.Info("Метод GetFineReaderPath");
            
            string appFileName = "";
            string exe = "";

            // look for specific version of FineReader
            // This code does not support multiple installations of FineReader.
            for (int version = 10; version >= 4; version--)
            {
                // A ProgID that is not registered yields null, and that version is skipped.
                Type t = Type.GetTypeFromProgID("FineReader.Application." + version.ToString());
                if (t != null)
                {
                    Guid guid = t.GUID;
                    // look in the registry under HKEY_LOCAL_MACHINE
                    string key = @"SOFTWARE\Classes\CLSID\{" + guid.ToString().ToUpper() + @"}\LocalServer32";
                    // The machine-wide class registration is checked first; the ClassesRoot view
                    // is the fallback.
                    RegistryKey k = Registry.LocalMachine.OpenSubKey(key, false);
                    if (k == null)
                    {
                        // not found in registry under HKEY_LOCAL_MACHINE, check HKEY_CLASSES_ROOT
                        key = @"CLSID\{" + guid.ToString().ToUpper() + @"}\LocalServer32";
                        k = Registry.ClassesRoot.OpenSubKey(key, false);
                        if (k == null)
                        {
                            continue;
                        }
                    }
                    // The key's default value holds the server's command path; only its directory
                    // is used, so any arguments after the path do not matter unless they contain a
                    // separator.
                    string fullName = (string)k.GetValue("");
                    if (fullName != null)
                    {
                        // check name of application
                        exe = "";
                        string path = Path.GetDirectoryName(fullName);
                        // Executable names are tried in a fixed order; the first existing file
                        // wins.
                        if (File.Exists(Path.Combine(path, "FineOCR.exe")))
                            exe = Path.Combine(path, "FineOCR.exe");
                        else
                            if (File.Exists(Path.Combine(path, "Fine32.exe")))
                                exe = Path.Combine(path, "Fine32.exe");
                            else
                                if (File.Exists(Path.Combine(path, "FineReader.exe")))
                                    exe = Path.Combine(path, "FineReader.exe");
                        // Stops at the first version that has an executable, so an older
                        // installation is ignored once a newer one matches.
                        if (exe != "")
                            break; // no need to search version numbers
                    }
                }
            }
            // found the module, check that it exists (it should exist because we just got the pathname from it.)
            if (exe != "")
            {
                FileInfo f = new FileInfo(exe);
                // A zero-length file counts as not installed.
                long size = f.Length;
                if (size <= 0)
                {
                    WindowManager.GetMessage(Message.msgid_FREngineNotInstalled, "", "");
                    appFileName = "";
                }
                else
                {
                    appFileName = exe;
                }
            }
            else
            {
                WindowManager.GetMessage(Message.msgid_FREngineNotInstalled, "", "");
                appFileName = "";
            }

            log.Info("Путь к системе распознавания: " + appFileName);
            
            return appFileName;
        }

        /// <summary>
        /// Метод "распознает" указанный файл
        /// </summary>
        /// <remarks>
        /// <para>Метод передает указанный файл в поток системы OCR FineReader для его распознавания.</para>
        /// </remarks>
        public static void Recognize(string fileName)
        {
            log.Info("Метод Recognize");
            
            string filePath = GetFineReaderPath();

            if (filePath != "")
            {
                // Quotes are stripped so the name cannot end the quoted argument; a null name
                // becomes an empty argument.
                string safeFileName = (fileName ?? "").Replace("\"", "");
                Process.Start(filePath, " -standart " + "\"" + safeFileName + "\"");
            }
        }
    }
}
