/*
 * Maps module names to XML files in one directory and hands out streams to read or rewrite them.
 * The constructor resolves the configured path once and creates the folder if needed. GetModules
 * turns each matching file name back into a module name. OpenForRead and OpenForWrite build file
 * names through BuildFileName, so listing and opening follow one naming rule.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;

namespace TalbeVia.Client.Core.Repository {
  public class FileStorage : Interfaces.IModuleStorage {
    private const string PREFIX = "Module";
    /// <summary>
    /// Every module file ends with this suffix, and MASK uses it to find them all with a single
    /// directory search.
    /// </summary>
    private const string SUFFIX = "NewRepository.xml";
    private const string MASK = "*" + SUFFIX;

    #region Fields
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private string _path;
    #endregion

    #region ctor
    public FileStorage(string path) {
            log.DebugFormat("ctor. Reporsitory storage raw path [{0}]", path);
            // A null path becomes an empty string, so a missing setting resolves to the
            // application base folder itself.
            path = System.Environment.ExpandEnvironmentVariables(path ?? "");
            // A path with no colon has no drive letter and is treated as relative to the
            // application base. Path.Combine returns its second argument unchanged when that
            // argument is already rooted.
            if (path.IndexOf(':') < 0) {
                //похоже что это не полный путь. Будем считать что он начинается с подпапки в папке программы
                path = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, path);
            }
            // GetFullPath resolves segments such as ".." into an absolute path.
            _path = Path.GetFullPath(path);
            log.InfoFormat("ctor. Reporsitory storage path [{0}]", path);
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
        }
    #endregion

        #region Implementation

        public IList<string> GetModules() {
            List<string> res = new List<string>();
            foreach (string file in Directory.GetFiles(_path, MASK)) {
                string name = Path.GetFileName(file);
                // Example: "ModuleSalesNewRepository.xml" loses its suffix to give "ModuleSales",
                // then its prefix to give "Sales". "GroupsNewRepository.xml" gives "Groups" and
                // keeps it as is, matching the special case in BuildFileName.
                string moduleName = name.Substring(0, name.Length - SUFFIX.Length);
                if (moduleName.StartsWith(PREFIX, System.StringComparison.OrdinalIgnoreCase)) {
                    moduleName = moduleName.Substring(PREFIX.Length);
                }
                log.DebugFormat("GetModules. file found: {0}, module=[{1}]", moduleName, name);
                res.Add(moduleName);
            }
            return res;
        }

        public Stream OpenForRead(string moduleName) {
            log.DebugFormat("OpenForRead. moduleName = [{0}]", moduleName);
            string filename = BuildFileName(moduleName);
            // File.OpenRead throws when the file does not exist. The caller owns the returned
            // stream and must dispose it.
            return File.OpenRead(filename);
        }

        public Stream OpenForWrite(string moduleName) {
            log.DebugFormat("OpenForWrite. moduleName = [{0}]", moduleName);
            string filename = BuildFileName(moduleName);
            // File.Create truncates an existing file, so the module's whole content must be
            // written again.
            return File.Create(filename);
        }

        private string BuildFileName(string moduleName) {
            // The "Groups" module, compared without case, is stored without the prefix. Example:
            // "groups" gives "groupsNewRepository.xml", while "Sales" gives
            // "ModuleSalesNewRepository.xml".
            bool isGroups = string.Compare(
                    moduleName, "Groups", 
                    System.StringComparison.OrdinalIgnoreCase
                ) == 0;
            string shortname = isGroups
                    ? moduleName + SUFFIX
                    : PREFIX + moduleName + SUFFIX;
            return Path.Combine(_path, shortname);
        }
        #endregion
    }
}
