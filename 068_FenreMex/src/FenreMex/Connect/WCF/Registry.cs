/*
 * Locates an installed FenreMex executable whose file version is at least a fixed minimum.
 * FindPath tries the path from LocalRegistry first, then the Program Files folder, then Program
 * Files (x86). It returns the first path that passes IsValidPath, or null if none does.
 * IsInstalled repeats this whole search, with its logging, on every read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Interop;
using log4net;

namespace FenreMex.Connect.WCF
{
    /// <summary>
    /// Keeps all information about the FenreMex install location
    /// </summary>
    public static class Registry
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static readonly Version ValidVersion = new Version(3, 0, 3, 2);

        public const string WCF_MODE_ARGUMENT_NAME = "-wcf";
        public static bool IsInstalled { get { return FindPath() != null; } }

        public static string FindPath()
        {
            var app = LocalRegistry.GetFenreMexPath();
            // A null result, or an entry that fails the existence or version check, falls through
            // to the fixed install folders.
            if (app != null && IsValidPath(app.LocalPath))
            {
                log.InfoFormat("FindPath. Found [{0}]", app.LocalPath);
                return app.LocalPath;
            }

            var talbeViaPath = Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\TalbeVia\FenreMex\FenreMex.exe");
            if (IsValidPath(talbeViaPath))
            {
                log.InfoFormat("FindPath. Found [{0}]", talbeViaPath);
                return talbeViaPath;
            }

            talbeViaPath = Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%\TalbeVia\FenreMex\FenreMex.exe");
            if (IsValidPath(talbeViaPath))
            {
                log.InfoFormat("FindPath. Found [{0}]", talbeViaPath);
                return talbeViaPath;
            }

            log.Info("FindPath. No FenreMex program found");
            return null;
        }

        private static bool IsValidPath(string localPath)
        {
            if (!File.Exists(localPath))
                return false;

            try
            {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(localPath);
                CommonTools.TryParseVersion(fileVersionInfo.FileVersion, out var fileVersion);
                return fileVersion >= ValidVersion;
            }
            catch (Exception)
            {
                // Any failure while reading version info counts as an invalid path instead of
                // propagating.
                return false;
            }
        }

    }
}
