/*
 * Stores per-user launch data in HKEY_CURRENT_USER under one root key, always through the 32-bit
 * registry view. It holds installed client builds keyed by version, external API hosts keyed by
 * endpoint, and one named companion application. The public static methods pass straight through
 * to one shared RegistryHelper, which opens every key through GetKeyFromPath with CreateSubKey, so
 * reading also creates any missing key. Client and application entries keep the executable path as
 * the key's default value and mark ClickOnce installs by a ClickOnce value holding the activation
 * URL. A null version is written as "0.0" instead of being rejected, and the list readers skip
 * entries they cannot read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using Microsoft.Win32;
using log4net;
using System.Diagnostics;
using System.Reflection;
using System.Security;

namespace TalbeVia.Common.Interfaces.Interop
{
    /// <summary>
    /// Класс чтения и записи информации в реестр для локального пользователя.
    /// Также доступен и в 64bit версии логина на режиме 32bit
    /// </summary>
    public static class LocalRegistry
    {
        // Используем 32-битный реестр, чтобы 64-битные и 32-битные приложения работали с одними данными
        internal const RegistryView RegistryMode = RegistryView.Registry32;

        /// <summary>
        /// Root under HKCU for every key this class reads or writes; each helper path below is
        /// relative to it, e.g. "ExternalApi\Hosts" becomes
        /// "SOFTWARE\JALLEVEL\TalbeVia\ExternalApi\Hosts".
        /// </summary>
        public const string TalbeViaRootPath = "SOFTWARE\\JALLEVEL\\TalbeVia";
        /// <summary>
        /// The names below split into two groups. Key names under the root are ExternalApi\Hosts,
        /// Clients and FenreMex. Value names inside those keys are LastRunVersion, Version and
        /// ClickOnce.
        /// </summary>
        private const string ExtApiPath = "ExternalApi";
        private const string Clients = "Clients";
        private const string ExtApiHosts = "Hosts";
        private const string FenreMex = "FenreMex";
        private const string LastVersionName = "LastRunVersion";
        private const string VersionName = "Version";
        private const string ClickOnceName = "ClickOnce";

        /// <summary>
        /// One logger for the whole class; the helper methods and the static methods write to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A single shared instance serves all the static methods. Its only state is the immutable
        /// root path, so callers need no call order or initialization step.
        /// </summary>
        private static readonly RegistryHelper _registry = new RegistryHelper(TalbeViaRootPath);

        /// <summary>
        /// Builds every registry path relative to the root given in its constructor, so no method
        /// here sees an absolute key path.
        /// </summary>
        internal class RegistryHelper
        {
            private readonly string _rootPath;

            public RegistryHelper(string rootKey)
            {
                _rootPath = rootKey;
            }

            /// <summary>
            /// Resolves to "&lt;root&gt;\ExternalApi\Hosts". Each host endpoint is a subkey of this
            /// key.
            /// </summary>
            private RegistryKey GetExtApiHostsKey()
            {
                var path = String.Format("{0}\\{1}", ExtApiPath, ExtApiHosts);
                return GetKeyFromPath(path);
            }

            /// <summary>
            /// Each client version is stored as a subkey of this key. The LastRunVersion value on
            /// the key itself names the most recent version.
            /// </summary>
            private RegistryKey GetClientsKey()
            {
                return GetKeyFromPath(Clients);
            }

            /// <summary>
            /// The application name is used as-is for the key name. A null or empty name resolves
            /// to the root key itself.
            /// </summary>
            private RegistryKey GetAppKey(string appName)
            {
                return GetKeyFromPath(appName);
            }

            /// <summary>
            /// Turns a relative path into an open, writable key under HKCU and creates any missing
            /// keys along the way. It strips one leading backslash, so "\Clients" and "Clients"
            /// both give "&lt;root&gt;\Clients". A null or empty path gives the root key. Only
            /// SecurityException is wrapped into AccessDeniedException; any other registry error
            /// reaches the caller unchanged.
            /// </summary>
            private RegistryKey GetKeyFromPath(string path)
            {
                var relativePath = path ?? String.Empty;
                if (relativePath.Length > 0 && relativePath.StartsWith("\\"))
                    relativePath = relativePath.Remove(0, 1);

                var hive = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryMode);
                var finalPath = _rootPath;
                if (relativePath.Length > 0)
                    finalPath = String.Format("{0}\\{1}", _rootPath, relativePath);

                try
                {
                    var key = hive.CreateSubKey(finalPath);
                    return key;
                }
                catch (SecurityException ex)
                {
                    throw new AccessDeniedException("Ошибка доступа к реестру: " + path, ex, log);
                }
            }

            /// <summary>
            /// Records a locally installed client build. The version becomes the LastRunVersion
            /// value and the name of a subkey whose default value is the executable path.
            /// </summary>
            public void SaveLocalClientPath(string filePath, Version appVersion)
            {
                if (String.IsNullOrEmpty(filePath))
                    throw new LoggedArgumentNullException("filePath is not passed", log);

                log.InfoFormat("SaveLocalClientPath. file=[{0}], version={1}", filePath, appVersion);
                if (appVersion == null)
                {
                    log.WarnFormat("SaveLocalClientPath. filePath=[{0}]. Version is null", filePath);
                    // RegistryKey.CreateSubKey не работает с null
                    appVersion = new Version();
                }

                using (var keyClients = GetClientsKey())
                {
                    // LastRunVersion is written before the version subkey exists. This makes the
                    // version being saved the last-run one even if it was already listed.
                    keyClients.SetValue(LastVersionName, appVersion.ToString());
                    using (var keyVersion = keyClients.CreateSubKey(appVersion.ToString()))
                    {
                        keyVersion.SetValue(null, filePath);
                        // Deletes any earlier ClickOnce marker on this version, so a build
                        // re-saved as local is no longer reported as ClickOnce by GetClientPaths.
                        // Passing false means a missing value is not an error.
                        keyVersion.DeleteValue(ClickOnceName, false);
                    }
                }
            }

            /// <summary>
            /// Same layout as SaveLocalClientPath, but the activation URL is also stored. A missing
            /// path or URL is rejected, while a null version is replaced with 0.0.
            /// </summary>
            public void SaveClickOnceClientPath(string filePath, Version appVersion, string activationUrl)
            {
                if (String.IsNullOrEmpty(filePath))
                    throw new LoggedArgumentNullException("filePath is not passed", log);

                if (String.IsNullOrEmpty(activationUrl))
                    throw new LoggedArgumentNullException("activationUrl is not passed", log);

                log.InfoFormat("SaveClickOnceClientPath. file=[{0}], version={1}, activation=[{2}]",
                    filePath, appVersion, activationUrl);

                if (appVersion == null)
                {
                    log.WarnFormat("SaveClickOnceClientPath. filePath=[{0}]. Version is null", filePath);
                    appVersion = new Version();
                }

                using (var keyClients = GetClientsKey())
                {
                    keyClients.SetValue(LastVersionName, appVersion.ToString());
                    using (var keyVersion = keyClients.CreateSubKey(appVersion.ToString()))
                    {
                        keyVersion.SetValue(null, filePath);
                        // The presence of this value alone is what readers use to set IsClickOnce.
                        keyVersion.SetValue(ClickOnceName, activationUrl);
                    }
                }
            }

            /// <summary>
            /// Removes one client version subkey. A null version is ignored, and a subkey that does
            /// not exist is not an error.
            /// </summary>
            public void DeleteClientPath(Version appVersion)
            {
                if (appVersion == null)
                {
                    log.Info("DeleteClientPath. Version is null. Skipped");
                    return;
                }
                    

                log.InfoFormat("DeleteClientPath. version={0}", appVersion);
                using (var keyClients = GetClientsKey())
                {
                    Version lastVersion;
                    CommonTools.TryParseVersion(keyClients.GetValue(LastVersionName) as string, out lastVersion);
                    // Version's == compares component values, not references. LastRunVersion is
                    // cleared only when it names the version being removed; otherwise the last-run
                    // marker stays on another build.
                    if (lastVersion == appVersion)
                        keyClients.DeleteValue(LastVersionName, false);

                    keyClients.DeleteSubKey(appVersion.ToString(), false);
                }
            }

            /// <summary>
            /// Lists every client version subkey and also returns the stored LastRunVersion through
            /// lastRun. The result keeps the order of GetSubKeyNames.
            /// </summary>
            public IList<LocalAppInfo> GetClientPaths(out Version lastRun)
            {
                using (RegistryKey keyClients = GetClientsKey())
                {
                    var result = new List<LocalAppInfo>();
                    CommonTools.TryParseVersion(keyClients.GetValue(LastVersionName) as string, out lastRun);

                    foreach (var versionName in keyClients.GetSubKeyNames())
                    {
                        Version version;
                        if (!CommonTools.TryParseVersion(versionName, out version))
                        {
                            log.WarnFormat("GetClientPaths. Unexpected version format: [{0}]", versionName);
                            continue;
                        }

                        try
                        {
                            using (var keyVersion = keyClients.OpenSubKey(versionName))
                            {
                                // OpenSubKey returns null when the subkey was deleted after the
                                // names were listed, for example by another process between
                                // enumeration and opening.
                                if (keyVersion == null)
                                {
                                    log.DebugFormat("GetClientPaths. version [{0}] has been removed", versionName);
                                    continue;
                                }

                                var activationUrl = keyVersion.GetValue(ClickOnceName) as string;
                                var clientInfo = new LocalAppInfo
                                {
                                    Version = version,
                                    LocalPath = keyVersion.GetValue(null) as string,
                                    IsClickOnce = !String.IsNullOrEmpty(activationUrl),
                                    ActivationUrl = activationUrl
                                };

                                result.Add(clientInfo);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.InfoFormat("GetClientPaths. Fail to process version: [{0}]: {1}",
                                versionName, ex);
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// Returns one entry per subkey of the hosts key. The subkey name is the endpoint, the
            /// default value is the login name, and the Version value is parsed into a Version.
            /// </summary>
            public IList<LocalHostInfo> GetApiHosts()
            {
                using (var hostsKey = GetExtApiHostsKey())
                {
                    var result = new List<LocalHostInfo>();
                    foreach (var hostname in hostsKey.GetSubKeyNames())
                    {
                        try
                        {
                            using (var hostKey = hostsKey.OpenSubKey(hostname))
                            {
                                if (hostKey == null)
                                {
                                    log.DebugFormat("GetApiHosts. host [{0}] has been removed", hostname);
                                    continue;
                                }

                                Version version;
                                // A missing Version value reaches TryParseVersion as null. The
                                // entry is still added with whatever version that call yields.
                                CommonTools.TryParseVersion(hostKey.GetValue(VersionName, null) as string, out version);

                                var hostInfo = new LocalHostInfo
                                {
                                    Endpoint = hostname,
                                    LoginName = hostKey.GetValue(null) as string,
                                    Version = version
                                };

                                result.Add(hostInfo);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.InfoFormat("GetApiHosts. Failed to read key [{0}]: {1}", hostname, ex);
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// Only a null endpoint is ignored here; an empty string is passed on to DeleteSubKey.
            /// A host that is not stored is not an error.
            /// </summary>
            public void DeleteHostEntry(string hostEndPoint)
            {
                if (hostEndPoint == null)
                    return;

                log.InfoFormat("DeleteHostEntry. host=[{0}]", hostEndPoint);
                using (var hostsKey = GetExtApiHostsKey())
                {
                    hostsKey.DeleteSubKey(hostEndPoint, false);
                }
            }

            /// <summary>
            /// Creates or overwrites the subkey named by the endpoint. A null or empty endpoint is
            /// skipped with a log entry instead of raising an error.
            /// </summary>
            public void SaveApiHostAddress(string hostEndPoint, string user, bool winAuth, Version appVersion)
            {
                if (String.IsNullOrEmpty(hostEndPoint))
                {
                    log.Info("SaveApiHostAddress. host is null. Skipped");
                    return;
                }

                log.InfoFormat("SaveApiHostAddress. host=[{0}], user=[{1}], winAuth={2}, appVersion={3}",
                    hostEndPoint, user, winAuth, appVersion);
                if (appVersion == null)
                {
                    log.WarnFormat("SaveApiHostAddress. host=[{0}]. Version is null", hostEndPoint);
                    appVersion = new Version();
                }

                using (var hostsKey = GetExtApiHostsKey())
                using (var keyHost = hostsKey.CreateSubKey(hostEndPoint))
                {
                    keyHost.SetValue(null, BuildUserName(user ?? String.Empty, winAuth));
                    keyHost.SetValue(VersionName, appVersion.ToString());
                }
            }

            /// <summary>
            /// Reads the application key's default value as the path and returns null when it is
            /// missing or empty. Unlike client entries, the version comes from a Version value and
            /// not from the key name.
            /// </summary>
            public LocalAppInfo GetAppPath(string appName)
            {
                using (var appKey = GetAppKey(appName))
                {
                    var filePath = appKey.GetValue(null) as string;
                    if (String.IsNullOrEmpty(filePath))
                        return null;

                    var activationUrl = appKey.GetValue(ClickOnceName) as string;
                    var versionName = appKey.GetValue(VersionName) as string;

                    Version version;
                    CommonTools.TryParseVersion(versionName, out version);

                    var appInfo = new LocalAppInfo
                    {
                        Version = version,
                        LocalPath = filePath,
                        IsClickOnce = !String.IsNullOrEmpty(activationUrl),
                        ActivationUrl = activationUrl
                    };

                    return appInfo;
                }
            }

            public void SaveLocalAppPath(string appName, string filePath, Version appVersion)
            {
                using (var appKey = GetAppKey(appName))
                {
                    appKey.SetValue(null, filePath);
                    // Clears a ClickOnce marker left by an earlier SaveClickOnceAppPath, so
                    // GetAppPath reports this path as a local install.
                    appKey.DeleteValue(ClickOnceName, false);
                    if (appVersion == null)
                        appVersion = new Version();
                    appKey.SetValue(VersionName, appVersion.ToString());
                }
            }

            /// <summary>
            /// Overwrites the path and version and sets the ClickOnce value. The arguments are not
            /// checked here; null values go straight to RegistryKey.SetValue.
            /// </summary>
            public void SaveClickOnceAppPath(string appName, string filePath, Version appVersion, string activationUrl)
            {
                using (var appKey = GetAppKey(appName))
                {
                    appKey.SetValue(null, filePath);
                    appKey.SetValue(ClickOnceName, activationUrl);
                    if (appVersion == null)
                        appVersion = new Version();
                    appKey.SetValue(VersionName, appVersion.ToString());
                }
            }

            public void DeleteAppPath(string appName)
            {
                // Opens the root key, because the application's key is deleted from its parent. A
                // missing application key is ignored.
                using (var rootKey = GetKeyFromPath(null))
                {
                    rootKey.DeleteSubKey(appName, false);
                }
            }
        }

        #region Generic methods

        public static IList<LocalAppInfo> GetClientPaths(out Version lastRun)
        {
            return _registry.GetClientPaths(out lastRun);
        }

        public static void SaveLocalClientPath(string filePath, Version appVersion)
        {
            _registry.SaveLocalClientPath(filePath, appVersion);
        }

        public static void SaveClickOnceClientPath(string filePath, Version appVersion, string activationUrl)
        {
            _registry.SaveClickOnceClientPath(filePath, appVersion, activationUrl);
        }

        public static void DeleteClientPath(Version appVersion)
        {
            _registry.DeleteClientPath(appVersion);
        }

        /// <summary>
        /// Returns true only when the file's version resource equals appVersion. FileVersion is
        /// tried first and ProductVersion only when FileVersion does not parse. An empty path, a
        /// missing file, or two unparseable versions all give false without an exception.
        /// </summary>
        public static bool CheckFileVersion(string path, Version appVersion, bool throwErrorOnFail)
        {
            try
            {
                if (String.IsNullOrEmpty(path))
                    return false;
                if (appVersion == null)
                    appVersion = new Version();
                if (!File.Exists(path))
                    return false;

                var info = FileVersionInfo.GetVersionInfo(path);

                Version version;
                if (CommonTools.TryParseVersion(info.FileVersion, out version))
                {
                    var result = version == appVersion;
                    log.DebugFormat("CheckFileVersion. inputVersion={0}, fileVersion={1}, result={2}, path=[{3}]",
                        appVersion, version, result, path);
                    return result;
                }

                if (CommonTools.TryParseVersion(info.ProductVersion, out version))
                {
                    var result = version == appVersion;
                    log.DebugFormat("CheckFileVersion. inputVersion={0}, productVersion={1}, result={2}, path=[{3}]",
                        appVersion, version, result, path);
                    return result;
                }

                return false;
            }
            catch (Exception ex)
            {
                // throwErrorOnFail changes only what happens on an exception: it is logged as
                // Error and rethrown, otherwise it is logged as Warn and false is returned.
                if (throwErrorOnFail)
                {
                    log.ErrorFormat("CheckFileVersion. Fail to get file data: [{0}]: {1}", path, ex);
                    throw;
                }

                log.WarnFormat("CheckFileVersion. Fail to get file data: [{0}]: {1}", path, ex);
                return false;
            }
        }

        public static string BuildUserName(string login, bool winAuth)
        {
            if (!winAuth)
                return login;

            return Environment.UserDomainName + "\\" + Environment.UserName;
        }

        #endregion // Generic methods

        #region Host info operations

        public static IList<LocalHostInfo> GetApiHosts()
        {
            return _registry.GetApiHosts();
        }

        public static void SaveApiHostAddress(string hostEndPoint, string user, bool winAuth, Version appVersion)
        {
            _registry.SaveApiHostAddress(hostEndPoint, user, winAuth, appVersion);
        }

        public static void DeleteHostEntry(string host)
        {
            _registry.DeleteHostEntry(host);
        }

        #endregion // Host info operations

        #region FenreMex operations

        public static LocalAppInfo GetFenreMexPath()
        {
            // Reads the companion application's entry from the key named by the FenreMex constant.
            // Like every read here, this creates the key if it is missing.
            return _registry.GetAppPath(FenreMex);
        }

        public static void SaveLocalFenreMexPath(string filePath, Version appVersion)
        {
            _registry.SaveLocalAppPath(FenreMex, filePath, appVersion);
        }

        public static void SaveClickOnceFenreMexPath(string filePath, Version appVersion, string activationUrl)
        {
            _registry.SaveClickOnceAppPath(FenreMex, filePath, appVersion, activationUrl);
        }

        public static void DeleteFenreMexPath()
        {
            // Removes the whole FenreMex key from under the root.
            _registry.DeleteAppPath(FenreMex);
        }
        #endregion // FenreMex operations
    }
}
