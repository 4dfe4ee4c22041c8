using System;
using System.IO;
using System.Reflection;
using log4net;

namespace GarroTor
{
    /// <summary>
    /// Sets up log4net in its own named repository, so loggers must ask for "FenreMexLogRepository"
    /// by name to pick up this configuration.
    /// </summary>
    public static class Logger
    {
        private static bool initialized;

        public static void InitLogger()
        {
            // The repository name can be created only once, so a second call would throw without
            // this guard.
            if(initialized) return;
            string configFile = GetBestConfigFile();


            string logFolderBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                     Path.Combine("Jallevel", "FenreMex"));
            string logFolder = Path.Combine(logFolderBase, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            // A failed create is swallowed here, so logging setup goes on even if the folder is
            // missing.
            EnsureDirectory(logFolder);
            
            // Must be set before Configure so the config file can refer to the folder through the
            // LogFileDir property.
            log4net.GlobalContext.Properties["LogFileDir"] = logFolder;
            var repo = LogManager.CreateRepository("FenreMexLogRepository");
            log4net.Config.XmlConfigurator.Configure(repo, new FileInfo(configFile));
            initialized = true;
        }
        
        private static void EnsureDirectory(string logFolder)
        {
            if (Directory.Exists(logFolder)) return;
            try
            {
                Directory.CreateDirectory(logFolder);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picks the app domain config when it sits beside the assembly, then
        /// &lt;assembly&gt;.config, then the app domain config even if that file does not exist.
        /// </summary>
        private static string GetBestConfigFile()
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            string exePath = executingAssembly.Location;
            string standardConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            
            //usually:
            //if asemmebly location == app domain folder, and there is .config file - use it
            //if there is file <assembly_name>.config - use it
            //if not - use the default one

            if (IsTheSameFolder(exePath, standardConfigFile) && File.Exists(standardConfigFile))
            {
                return standardConfigFile;
            }

            string assemblyConfig = exePath + ".config"; //usual .config extension
            if (File.Exists(assemblyConfig))
            {
                return assemblyConfig;
            }
            
            return standardConfigFile;
        }

        private static bool IsTheSameFolder(string path1, string path2)
        {
            // Combining with ".." and normalising yields the parent folder of each file path.
            string f1 = Path.GetFullPath(Path.Combine(path1, ".."));
            string f2 = Path.GetFullPath(Path.Combine(path2, ".."));
            // The folder comparison ignores case, matching Windows paths.
            return string.Compare(f1, f2, true) == 0;
        }
    }
}
