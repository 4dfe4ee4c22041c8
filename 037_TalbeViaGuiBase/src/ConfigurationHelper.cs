/*
 * Loads, edits and saves two XML settings documents, an application one and a per-user one, and
 * before they are loaded it copies or merges older or default copies of those files into place.
 * Two lazily built instances, AppConfig and UserConfig, each hold one XmlDocument with a
 * CONFIGURATION root. Typed getters and setters find a named child section, optionally one level
 * deeper, read or write its attributes, and stamp a VersionMark on every node they change;
 * SaveSettings writes the document back. File locations come from AppSettingsHelper and, for user
 * settings, from the static MultiUser and CurrentUserUID, so those must be set before UserConfig
 * is first used. The import path runs ReadImportOptions, then Import, which fills the target
 * paths, copies and merges files, and hands the same options to the security settings helper.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.CommonTypes.Utils.Delayed;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces;
using log4net;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Wraps one settings XmlDocument. Instances come only from the private constructor, through
    /// AppConfig and UserConfig, or from the internal constructor that takes an explicit file. The
    /// file name, the user/app flag and the document reference are fixed at construction. The
    /// static members (MultiUser, CurrentUserUID, the import methods and the security helper) are
    /// shared by both instances.
    /// </summary>
    public sealed class ConfigurationHelper : IConfigurationHelper
    {
        /// <summary>
        /// Folder name that PluginsPath joins under the application's startup folder.
        /// </summary>
        private const string _pluginsDirectory = "Plugins";
        /// <summary>
        /// Cache behind UserConfig: null until first access, and set back to null by
        /// ReloadUserConfig and UnloadUserConfig.
        /// </summary>
        private static ConfigurationHelper _userConfig;
        /// <summary>
        /// Cache behind AppConfig: built on first access and never cleared in this class.
        /// </summary>
        private static ConfigurationHelper _appConfig;

        /// <summary>
        /// Path that SaveSettings writes to. For the user config the file actually loaded can be a
        /// different one, so a default file acts as a template and changes are saved to this path.
        /// </summary>
        private readonly string _configFileName;
        /// <summary>
        /// The in-memory settings. Both constructors leave it with a root element, either loaded or
        /// built as CONFIGURATION, so DocumentElement-based lookups have a parent to search.
        /// </summary>
        private readonly XmlDocument _configFile;
        /// <summary>
        /// Selects the user or the app file path, enables the fallback to the default user file,
        /// and suppresses the Parameters section that only a new app document gets.
        /// </summary>
        private readonly bool _isUserConfig;
        /// <summary>
        /// The logger is obtained from logHolder.Object, whose factory asks log4net's LogManager
        /// for this class's logger.
        /// </summary>
        private static Value<ILog> logHolder = new Value<ILog>(ThreadSafety.None, () => LogManager.GetLogger(typeof(ConfigurationHelper)));

        private static ILog log
        {
            get { return logHolder.Object; }
        }

        /// <summary>
        /// Backing field for SettingsAreCorrect; starts true and is changed only through the public
        /// setter.
        /// </summary>
        static bool _settingsAreCorrect = true;
        /// <summary>
        /// A single shared helper that receives the same SettingsImportOptions in both
        /// ReadImportOptions and Import, so the security part reads and imports from the one
        /// object.
        /// </summary>
        private static SecurityConfigurationHelper _securitySettingsHelper = new SecurityConfigurationHelper();


        /// <summary>
        /// Resolves the path first, because LoadConfigFile reads _configFileName and _isUserConfig.
        /// For user settings the path depends on MultiUser and CurrentUserUID as they stand at this
        /// moment.
        /// </summary>
        private ConfigurationHelper(bool userConfig)
        {
            _isUserConfig = userConfig;

            if ( userConfig )
            {
                _configFileName = GetUserSettingsConfigPath();
                log.Info(string.Format("файл конфигурации пользователя: {0}", _configFileName));
            }
            else
            {
                _configFileName = GetAppSettingsConfigPath();
                log.Info(string.Format("файл конфигурации приложения: {0}", _configFileName));
            }

            // Runs last, after both fields it relies on are set.
            _configFile = LoadConfigFile();
        }

        /// <summary>
        /// Loads the given file directly, with no default-file fallback and no catch, so a missing
        /// or malformed file makes Load throw out of the constructor.
        /// </summary>
        internal ConfigurationHelper(string configFileName, bool isUserConfig)
        {
            _isUserConfig = isUserConfig;
            _configFileName = configFileName;
            // A null XmlResolver keeps XmlDocument from resolving external DTDs or entities while
            // loading.
            _configFile = new XmlDocument { XmlResolver = null };
            _configFile.Load(_configFileName);
        }

        #region static methods & props

        public static string PluginsPath
        {
            get
            {
                // For example, a startup folder of app gives app\Plugins.
                return Path.Combine(Application.StartupPath, _pluginsDirectory );
            }
        }

        public static ConfigurationHelper UserConfig
        {
            // Built on first access with the user path in effect at that moment. Changing
            // MultiUser or CurrentUserUID later does not move an existing instance;
            // ReloadUserConfig is needed for that.
            get { return _userConfig ?? ( _userConfig = new ConfigurationHelper( true ) ); }
        }

        public static ConfigurationHelper AppConfig
        {
            // Built once on first access and kept for the life of the process.
            get { return _appConfig ?? ( _appConfig = new ConfigurationHelper( false ) ); }
        }

        public string ConfigFileName
        {
            get { return _configFileName; }
        }

        /// <summary>
        /// When true and CurrentUserUID is non-empty, GetUserSettingsPath inserts a per-user
        /// folder, and ImportInternal imports user settings in multi-user form.
        /// </summary>
        public static bool MultiUser { get; set; }

        /// <summary>
        /// An empty or null value means no authenticated user: the user path then has no per-user
        /// folder, and ImportFile does not step up a level.
        /// </summary>
        public static string CurrentUserUID { get; set; }

        /// <summary>
        /// Показывает, корректные ли настройки пользователя (например, был ли обнаружен файл ClientUserSettings.xml)
        /// </summary>
        public static bool SettingsAreCorrect
        {
            get
            {
                return _settingsAreCorrect;
            }
            set
            {
                _settingsAreCorrect = value;
            }
        }

        #endregion

        /// <summary>
        /// Builds the document for the constructor. It loads the file from
        /// GetUserSettingsPathForLoading if that file exists and parses. Otherwise it returns a
        /// fresh document with an XML declaration and a CONFIGURATION root, and adds a Parameters
        /// child only for the app config. Nothing is written to disk here; a new document reaches
        /// disk on SaveSettings.
        /// </summary>
        private XmlDocument LoadConfigFile()
        {
            XmlDocument configFile = new XmlDocument { XmlResolver = null };
            // For the user config this can be the default file rather than _configFileName.
            string path = GetUserSettingsPathForLoading();
            if ( File.Exists(path) )
            {
                //если загружается сохраненный файл конфигураций
                log.Info(string.Format("загружаем сохраненный файл конфигурации: {0}", path));
                try
                {
                    configFile.Load(path);
                    // The loaded document is returned as is, without the Parameters section being
                    // added.
                    return configFile;
                }
                catch ( Exception ex )//если этот чертов файл сохранен с ошибками
                {
                    //сделаем вид, что его нет и запишем что-нибудь пристойное в catch-Block
                    log.Warn("Метод LoadConfigFile, ошибка при чтении файла конфигурации", ex);
                    // Starts again from an empty document, so the fallback below builds on nothing
                    // left from the failed read.
                    configFile = new XmlDocument { XmlResolver = null };
                }
            }

            //если файла конфигурации нет, то создадим псоле первого вызова метода SaveSettings()
            log.Info(string.Format("создаем новый файл конфигурации: {0}", _configFileName));
            // The declaration goes in before the root element, because a document accepts a
            // declaration only ahead of its root.
            XmlDeclaration xmlDeclaration = configFile.CreateXmlDeclaration("1.0", "UTF-8", "");
            configFile.AppendChild(xmlDeclaration);
            XmlNode configurationSection = configFile.CreateElement("CONFIGURATION");
            configFile.AppendChild(configurationSection);

            //подмена AppSettings. Пишется в секцию Parameters файла user.config
            if ( !_isUserConfig )
            {
                XmlNode appSettingsSection = configFile.CreateElement("Parameters");
                configurationSection.AppendChild(appSettingsSection);
            }
            // For a fresh user config the document holds only the declaration and an empty
            // CONFIGURATION root.
            return configFile;
        }

        /// <summary>
        /// Принудительно пере-загружает ConfigurationHelper.UserConfig
        /// </summary>
        public static void ReloadUserConfig()
        {
            // Drops the cached instance; any unsaved edits in it are lost.
            _userConfig = null;
            // Reading UserConfig here rebuilds the instance at once, so the file is read and paths
            // are resolved now rather than at the next use.
            UserConfig.GetType(); //pre-touch
        }

        /// <summary>
        /// Выгружает ConfigurationHelper.UserConfig
        /// </summary>
        public static void UnloadUserConfig()
        {
            // The next access to UserConfig builds a new instance; unsaved edits in the dropped
            // one are lost.
            _userConfig = null;
        }

        /// <summary>
        /// Читает строковое значение переменной из ClientDefaults.config
        /// </summary>
        /// <param name="key">секция</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомая строка</returns>
        public static string GetAppSettingsString(string key, string defaultValue)
        {
            // Reads from application settings through AppSettingsHelper, not from this class's XML
            // document.
            return AppSettingsHelper.GetAppSettingsString(key, defaultValue);
        }

        /// <summary>
        /// Читает строковое значение переменной из ClientUserSettings.xml
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="attribute">атрибут</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомая строка</returns>
        public string GetConfigurationString(string section, string attribute, string defaultValue)
        {
            // The section lookup is the creating one, so reading a missing section goes through
            // XmlUtils.AddChild just as a write does, and that can change the document that
            // SaveSettings writes.
            XmlNode node = GetConfigurationNode(section);
            return GetConfigurationString(node, attribute, defaultValue);
        }

        public string GetConfigurationString(string section, string subsection, string attribute, string defaultValue)
        {
            // Two-level lookup: section under the root, then subsection under section, each
            // resolved by the creating lookup.
            XmlNode node = GetConfigurationNode(subsection, GetConfigurationNode(section));
            return GetConfigurationString(node, attribute, defaultValue);
        }

        /// <summary>
        /// Читает целочисленное значение переменной из ClientDefaults.config
        /// </summary>
        /// <param name="key">секция</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомый int</returns>
        public static int GetAppSettingsInt(string key, int defaultValue)
        {
            return AppSettingsHelper.GetAppSettingsInt(key, defaultValue);
        }

        /// <summary>
        /// Читает время из ClientDefaults.config
        /// </summary>
        /// <param name="key">секция</param>
        /// <param name="defaultValue">значение по умолчанию дефолтное TimeSpan</param>
        /// <returns>искомое TimeSpan</returns>
        public static TimeSpan GetAppSettingsTime(string key, TimeSpan defaultValue)
        {
            return AppSettingsHelper.GetAppSettingsTimeSpan(key, defaultValue);
        }

        /// <summary>
        /// Читает целочисленное значение переменной из ClientUserSettings.xml
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="attribute">атрибут</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомый int</returns>
        public int GetConfigurationInt(string section, string attribute, int defaultValue)
        {
            // The value is parsed by the private overload; text that is not an integer gives
            // defaultValue.
            XmlNode node = GetConfigurationNode(section);
            return GetConfigurationInt(node, attribute, defaultValue);
        }

        public int GetConfigurationInt(string section, string subsection, string attribute, int defaultValue)
        {
            XmlNode node = GetConfigurationNode(subsection, GetConfigurationNode(section));
            return GetConfigurationInt(node, attribute, defaultValue);
        }

        /// <summary>
        /// Reads from the app.config section UserSettingsGroup/subsection through
        /// ConfigurationManager and ignores this instance's document. If the section is missing, is
        /// not a UserSettingsHelper, or the item is empty, defaultValue is returned.
        /// Convert.ToInt32 throws on non-numeric text instead of falling back.
        /// </summary>
        public int GetDefaultConfigurationInt(string subsection, string attribute, int defaultValue)
        {
            object section = ConfigurationManager.GetSection("UserSettingsGroup" + "/" + subsection);
            UserSettingsHelper sectionHelper = section as UserSettingsHelper;
            if (sectionHelper != null)
            {
                string item = sectionHelper[attribute];
                if (!string.IsNullOrEmpty(item))
                {
                    return Convert.ToInt32(item);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Читает логическое значение переменной из ClientDefaults.config
        /// </summary>
        /// <param name="key">секция</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомый bool</returns>
        public static bool GetAppSettingsBool(string key, bool defaultValue)
        {
            return AppSettingsHelper.GetAppSettingsBool(key, defaultValue);
        }

        /// <summary>
        /// Читает Dictionary<string, string> ключей из секции "settingsKeys" файла app.config
        /// </summary>
        /// <returns>Паречь ключ-значение</returns>
        public static Dictionary<string, string> GetUserSettingsKeys()
        {
            // Reads the settingsKeys section of the application configuration. A missing section,
            // or one of another type, yields an empty dictionary rather than null.
            NameValueCollection section = ConfigurationManager.GetSection("settingsKeys") as NameValueCollection;
            if (section == null)
            {
                return new Dictionary<string, string>();
            }
            // Each key maps to the collection's value for it; for a NameValueCollection a key
            // holding several values yields them joined by commas.
            return section.AllKeys.Distinct()
                .Select(key => new KeyValuePair<string, string>(key, section[key]))
                .ToDictionary(el => el.Key, el => el.Value);
        }

        /// <summary>
        /// Читает логическое значение переменной из ClientUserSettings.xml
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="attribute">атрибут</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомый bool</returns>
        public bool GetConfigurationBool(string section, string attribute, bool defaultValue)
        {
            // string.Empty is passed as the default so that CommonUtils.ConvertToBool receives an
            // empty value and applies defaultValue. SetConfigurationBool writes bool.ToString(),
            // that is True or False.
            string value = GetConfigurationString(section, attribute, string.Empty);

            return CommonUtils.ConvertToBool(value, defaultValue);
        }

        /// <summary>
        /// Читает значение DateTime из ClientUserSettings.xml
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="attribute">атрибут</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>искомый DateTime</returns>
        public DateTime GetConfigurationDateTime(string section, string attribute, DateTime defaultValue)
        {
            string strValue = GetConfigurationString(section, attribute, string.Empty);
            DateTime value;

            // TryParse uses the current culture, the same one SetConfigurationDateTime formats
            // with. Empty or unparsable text gives defaultValue.
            if (!DateTime.TryParse(strValue, out value))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Возвращает полный путь к файлу конфигурации ClientAppSettings.xml.
        /// </summary>
        /// <returns>Полный путь к файлу</returns>
        public static string GetAppSettingsConfigPath()
        {
            // The file name comes from the AppConfigFile key, defaulting to ClientAppSettings.xml,
            // and is resolved under the product name and version.
            return AppSettingsHelper.GetLocalSettingsPath(
                "AppConfigFile", "ClientAppSettings.xml",
                CommonUtils.ProductName, CommonUtils.ApplicationVersion);
        }

        /// <summary>
        /// Возвращает путь к файлу конфигурации, из которого берется значения для чтения.
        /// Если файл отсутствует, то читаются настройки по умолчанию.
        /// </summary>
        /// <returns>Полный путь к файлу</returns>
        public string GetUserSettingsPathForLoading()
        {
            // App config: always returns its own path. User config: returns its own path if that
            // file exists, otherwise the default user settings path.
            string configFileName = _configFileName;
            if ( !_isUserConfig )
            {
                return configFileName;
            }
            // In multi-user mode with a user set, _configFileName lies in a per-user folder. When
            // that file is absent, the path returned is the one in the shared version folder,
            // without CurrentUserUID.
            if (!File.Exists(_configFileName))
            {
                //считывается файл конфигурации из папки Resources
                configFileName = GetDefaultUserSettingsPath();
            }
            return configFileName;
        }

        /// <summary>
        /// Возвращает полный путь к файлу конфигурации ClientUserSettings.xml.
        /// </summary>
        /// <returns>Полный путь к файлу</returns>
        public static string GetUserSettingsConfigPath()
        {
            return GetUserSettingsPath("UserConfigFile", "ClientUserSettings.xml");
        }

        /// <summary>
        /// Возвращает полный путь к файлу конфигурации ClientUserSettings.xml.
        /// </summary>
        /// <param name="key">ключ в файле конфигурации, определяющий имя файла</param>
        /// <param name="defaultValue">имя файла по умолчанию, используемое, если
        /// в конфигурации нет соответствующего ключа</param>
        /// <returns>Полный путь к файлу</returns>
        public static string GetUserSettingsPath(string key, string defaultValue)
        {
            string configName = AppSettingsHelper.GetAppSettingsString(key, defaultValue);
            string configRoot = AppSettingsHelper.GetLocalSettingsRootPath(
                CommonUtils.ProductName, CommonUtils.ApplicationVersion);
            if (MultiUser && !string.IsNullOrEmpty(CurrentUserUID))
            {
                configRoot = Path.Combine(configRoot, CurrentUserUID);
            }
            return Path.Combine(configRoot, configName);
        }

        /// <summary>
        /// Возвращает полный путь к "дефолтному" файлу конфигурации ClientUserSettings.xml.
        /// </summary>
        /// <returns>Полный путь к файлу</returns>
        public static string GetDefaultUserSettingsPath()
        {
            // Same as GetUserSettingsPath for the UserConfigFile key, except that the per-user
            // folder is never added, so every user falls back to this one file.
            string configName = AppSettingsHelper.GetAppSettingsString(
                "UserConfigFile", "ClientUserSettings.xml");
            string configRoot = AppSettingsHelper.GetLocalSettingsRootPath(
                CommonUtils.ProductName, CommonUtils.ApplicationVersion);
            return Path.Combine(configRoot, configName);
        }

        /// <summary>
        /// Возвращает полный путь к папке из ClientAppSettings.xml по указанному ключу.
        /// </summary>
        /// <param name="key">Ключ конфигурации</param>
        /// <returns>Полный путь к папке</returns>
        public static string GetAppSettingsPath(string key)
        {
            // string.Empty is passed as the default file name for a key that is missing.
            return AppSettingsHelper.GetLocalSettingsPath(key, string.Empty,
                CommonUtils.ProductName, CommonUtils.ApplicationVersion);
        }

        /// <summary>
        /// Возвращает полный путь к папке из ClientAppSettings.xml по указанному ключу.
        /// </summary>
        /// <param name="key">Ключ конфигурации</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <returns>Полный путь к папке</returns>
        public static string GetAppSettingsPath(string key, string defaultValue)
        {
            return AppSettingsHelper.GetLocalSettingsPath(
                key, defaultValue, CommonUtils.ProductName, CommonUtils.ApplicationVersion);
        }

        /// <summary>
        /// Читает версию файла UserConfig.xml
        /// </summary>
        /// <returns></returns>
        public Version GetSettingsVersion()
        {
            return new Version(GetAppSettingsString("VersionMark", "0.0.0.0"));
        }

        /// <summary>
        /// Читает версию секции Panelsettings
        /// </summary>
        /// <returns></returns>
        public Version GetSettingsVersion(string section)
        {
            // Reads back the stamp that StampNode writes on a section; a section never written to
            // reads as 0.0.0.0.
            return new Version(GetConfigurationString(section, "VersionMark", "0.0.0.0"));
        }

        public Version GetSettingsVersion(string section, string subsection)
        {
            return new Version(GetConfigurationString(section, subsection, "VersionMark", "0.0.0.0"));
        }

        /// <summary>
        /// Получение дочерней XmlСекции подсекция
        /// </summary>
        /// <param name="section"></param>
        /// <param name="subSection"></param>
        /// <returns></returns>
        public string GetConfigurationXml(string section, string subSection)
        {
            XmlNode parentNode = GetConfigurationNode(section);
            if ( parentNode == null )
            {
                return string.Empty;
            }
            // Only direct children of the section are searched, and the first child whose name
            // matches wins. A missing subsection gives string.Empty and is not created, although
            // the parent section goes through the creating lookup.
            foreach ( XmlNode node in parentNode.ChildNodes )
            {
                if ( node != null && ( node.Name == subSection ) )
                {
                    return node.InnerXml;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Получение xml ноды
        /// </summary>
        /// <param name="section">секция, контейнер в котором содержится subsection</param>
        /// <param name="subsection"></param>
        /// <returns></returns>
        public XmlNode GetConfigurationNode(string section, string subsection)
        {
            XmlNode node = GetConfigurationNode(section);
            return GetConfigurationNode(subsection, node);
        }

        /// <summary>
        /// Получение xml-подсекции по имени заданной XmlNode
        /// Если подсекция не существует, метод возвращает null
        /// </summary>
        /// <param name="section"></param>
        /// <param name="node">XmlNode</param>
        /// <returns></returns>
        public XmlNode GetConfigurationNodeWithoutCreating(string section, XmlNode node)
        {
            // Matches by XmlNode.Name among direct children only and returns null when none
            // matches. node must not be null, since its ChildNodes is read directly.
            List<XmlNode> list = node.ChildNodes.Cast<XmlNode>().ToList();
            return list.FirstOrDefault(xmlSection => xmlSection.Name == section);
        }

        /// <summary>
        /// Получение xml-подсекции по имени секции из XmlDocument конфигурации
        /// Если подсекция не существует, метод возвращает null
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public XmlNode GetConfigurationNodeWithoutCreating(string section)
        {
            return GetConfigurationNodeWithoutCreating(section, _configFile.DocumentElement);
        }


        /// <summary>
        ///Если секция не существует, она будет создана.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="node">XmlNode </param>
        /// <returns></returns>
        private XmlNode GetConfigurationNode(string section, XmlNode node)
        {
            // Returns the existing child if there is one, otherwise whatever XmlUtils.AddChild
            // returns for the document, the parent and the name.
            return GetConfigurationNodeWithoutCreating(section, node) ?? XmlUtils.AddChild(_configFile, node, section, log);
        }

        public XmlNode GetConfigurationNode(string section)
        {
            // Looks only directly under the CONFIGURATION root.
            return GetConfigurationNode(section, _configFile.DocumentElement);
        }

        private static string GetConfigurationString(XmlNode node, string attribute, string defaultValue)
        {
            // An attribute stored as an empty string reads back as defaultValue, exactly like an
            // unset one that yields empty.
            string value = XmlUtils.GetAttribute(node, attribute);
            if ( value == string.Empty )
            {
                return defaultValue;
            }
            return value;
        }

        private static int GetConfigurationInt(XmlNode node, string attribute, int defaultValue)
        {
            string value = GetConfigurationString(node, attribute, string.Empty);
            int iValue;
            // For example "42" gives 42, while "4.2", "" or a value beyond int's range gives
            // defaultValue.
            if ( int.TryParse(value, out iValue) == false )
            {
                return defaultValue;
            }
            return iValue;
        }

        /// <summary>
        /// Проставляет в ноде маркер версии, необходимый для экспорта/импорта
        /// </summary>
        private void StampNode(XmlNode node)
        {
            // Writes Application.ProductVersion into VersionMark. Each setter stamps the changed
            // node and also the root, so the root always carries the version of the last write.
            XmlUtils.AddAttribute(_configFile, node, "VersionMark", Application.ProductVersion, log);
        }

        public void SaveSettings()
        {
            try
            {
                log.Info(string.Format("сохраняем конфигурацию: {0}", _configFileName));
                // A DirectoryInfo built on the file path has the file's folder as its Parent, and
                // that folder is created if missing so Save can write into it.
                DirectoryInfo folderInfo = new DirectoryInfo(_configFileName);
                folderInfo = folderInfo.Parent;
                if (folderInfo != null && !folderInfo.Exists)
                {
                    folderInfo.Create();
                }
                // Any failure, including a failed save, is only logged; callers get no exception
                // or result telling them the file was not written.
                _configFile.Save(_configFileName);
            }
            catch ( Exception ex )
            {
                log.Warn("Метод SaveSettings, ошибка при сохранении конфигурационного файла", ex);
            }
        }

        public void SetConfigurationBool(string section, string attribute, bool value)
        {
            // Stored as bool.ToString(), True or False.
            SetConfigurationString(section, attribute, value.ToString());
        }

        public void SetConfigurationInt(string section, string subsection, string attribute, int value)
        {
            // Stored with int.ToString() under section/subsection, both resolved by the creating
            // lookup.
            SetConfigurationString(section, subsection, attribute, value.ToString());
        }

        public void SetConfigurationInt(string section, string attribute, int value)
        {
            SetConfigurationString(section, attribute, value.ToString());
        }

        public void SetConfigurationString(string section, string attribute, string value)
        {
            XmlNode node = GetConfigurationNode(section);
            SetConfigurationString(node, attribute, value);
        }

        public void SetConfigurationString(string section, string subsection, string attribute, string value)
        {
            XmlNode node = GetConfigurationNode(subsection, GetConfigurationNode(section));
            SetConfigurationString(node, attribute, value);
        }

        /// <summary>
        /// Установка значения параметра в указанной секции
        /// </summary>
        /// <param name="xmlSection">xml-секция</param>
        /// <param name="attribute">атрибут, значение которого меняется</param>
        /// <param name="value">новое значение</param>
        private void SetConfigurationString(XmlNode xmlSection, string attribute, string value)
        {
            // Gets or adds the attribute, assigns the value (again when the attribute was just
            // added), then stamps the section and the root.
            XmlAttribute attr = xmlSection.Attributes[attribute];
            if ( attr == null )
            {
                XmlUtils.AddAttribute(_configFile, xmlSection, attribute, value, log);
                attr = xmlSection.Attributes[attribute];
            }
            attr.Value = value;
            StampNode(xmlSection);
            StampNode(_configFile.DocumentElement);
        }

        /// <summary>
        /// Записывает в подсекцию секции section Конфигурации xml - ноду
        /// Если подсекция существует - она перезаписывается.
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="subSection">имя подсекции для сохранения</param>
        /// <param name="xml">данные для сохранения</param>
        public void SetConfigurationXml(string section, string subSection, Stream xml)
        {            
            // Rewinds to the start, so the stream must support seeking. Closing the StreamReader
            // also closes the stream it wraps, so the caller cannot reuse it.
            xml.Seek(0x0L, SeekOrigin.Begin);
            TextReader tr = new StreamReader(xml);
            string p = tr.ReadToEnd();
            tr.Close();
            // Empty content leaves the configuration untouched, including any existing subsection.
            if (!string.IsNullOrEmpty(p))
            {
                SetConfigurationXml(section, subSection, p);
            }
        }

        /// <summary>
        /// Записывает в подсекцию секции section Конфигурации xml - ноду
        /// Если подсекция существует - она перезаписывается.
        /// </summary>
        /// <param name="section">секция</param>
        /// <param name="subSection">имя подсекции для сохранения</param>
        /// <param name="xml">данные для сохранения</param>
        public void SetConfigurationXml(string section, string subSection, string xml)
        {
            XmlNode parentNode = GetConfigurationNode(section);
            // Only the first child named subSection is replaced. Assigning InnerXml parses the
            // text as a fragment and throws XmlException if it is not well-formed.
            foreach ( XmlNode node in parentNode.ChildNodes )
            {
                if ( node != null && ( node.Name == subSection ) )
                {
                    node.InnerXml = xml;
                    StampNode(node);
                    StampNode(_configFile.DocumentElement);
                    return;
                }
            }

            // No child matched, so a new subsection is created under the section and filled the
            // same way.
            XmlNode newNode = XmlUtils.AddChild(_configFile, parentNode, subSection, log);
            newNode.InnerXml = xml;
            StampNode(newNode);
            StampNode(_configFile.DocumentElement);
        }

        public void SetConfigurationDateTime(string section, string attribute, DateTime value)
        {
            // Uses the creating lookup, with XmlUtils.AddChild under the root as a fallback should
            // that lookup give null. The value is written with DateTime.ToString() in the current
            // culture, which GetConfigurationDateTime parses back.
            XmlNode node = GetConfigurationNode(section) ??
                XmlUtils.AddChild(_configFile, _configFile.DocumentElement, section, log);
            XmlAttribute attr = node.Attributes[attribute];
            if ( attr == null )
            {
                XmlUtils.AddAttribute(_configFile, node, attribute, value.ToString(), log);
                attr = node.Attributes[attribute];
            }
            attr.Value = value.ToString();
            StampNode(node);
            StampNode(_configFile.DocumentElement);
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to this method are compiled only in builds that define
        /// DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void AssertNotInit()
        {
        }

        /// <summary>
        /// Разбор настроек из файла конфигурации, указывающих, нужен ли импорт
        /// </summary>
        public static bool ReadImportOptions( out SettingsImportOptions importSettings )
        {
            // Reads the main import options from three application-settings keys. importSettings
            // is always assigned, even when the result is false.
            bool result = ReadImportOptionsInternal("ImportSettingsStartingFrom", "ImportSettingsDefaultPath", "ImportSettingsUpdate", out importSettings);

            // прочитать нстройки импорта безопасности
            _securitySettingsHelper.ReadImportOptions( importSettings );
            // The security helper has already filled SecurityImportRequired on the same object, so
            // an import is reported when either the main settings or the security settings need
            // one.
            result |= importSettings.SecurityImportRequired;

            return result;
        }

        /// <summary>
        /// Импортирование настроек пользователя или их обновление
        /// </summary>
        public static void Import(SettingsImportOptions importSettings)
        {
            // Null means nothing to import; the security helper is not called either.
            if (importSettings == null)
            {
                return;
            }

            log.InfoFormat("Import: {0}", importSettings.Mode);

            // заполняем пути
            importSettings.AppSettingsConfigPath = GetAppSettingsConfigPath();
            // Both paths are filled here because ImportInternal, ImportFile and MergeConfigs all
            // read them from the options. User settings then follow MultiUser and CurrentUserUID
            // as they stand now.
            importSettings.UserSettingsConfigPath = GetUserSettingsConfigPath();

            // импорт настроек
            ImportInternal(importSettings);

            // импорт настроек безопасности
            _securitySettingsHelper.Import( importSettings );
        }

        /// <summary>
        /// Загрузка XmlDocument из файла по указанному пути
        /// </summary>
        private static XmlDocument LoadConfig(string path)
        {
            // Returns null for a missing file and for any load failure, and logs the error, so
            // MergeConfig can skip the merge without throwing.
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                XmlDocument document = new XmlDocument { XmlResolver = null };
                document.Load(path);
                return document;
            }
            catch (Exception e)
            {
                log.Error( "Error load config " + path, e );
                return null;
            }
        }

        private static void MergeConfig(string localConfigPath, string serverConfigPath)
        {
            // serverConfigPath names the copy in the default folder. Only the local file is
            // overwritten, and only when both files load.
            XmlDocument serverConfig = LoadConfig( serverConfigPath );
            XmlDocument localConfig = LoadConfig( localConfigPath );
            if (serverConfig != null && localConfig != null)
            {
                new MergeConfigUtil().MergeConfigs( localConfig, serverConfig );
                localConfig.Save( localConfigPath );
            }
        }

        #region internal static methods [regression target]

        /// <summary>
        /// Импорт или обновление настроек пользователя.
        /// Рекомендуется проводить модульное тестирование, поскольку этот код
        /// достаточно "густо" взаимодействует с внешним состоянием - загруженными конфигурациями
        /// и файловой системой. Иногда это приводит к трудновоспроизводимым ошибкам в работе
        /// приложения.
        /// </summary>
        internal static void ImportInternal(SettingsImportOptions importSettings)
        {
            // Copy mode only fills targets that do not exist yet. The user file follows MultiUser
            // and whether a user UID is set; the app file is always handled in single-file form.
            if (importSettings.Mode == SettingsImportOptions.Modes.Copy)
            {
                bool userAuhenticated = !string.IsNullOrEmpty(CurrentUserUID);
                ImportFile(importSettings.UserSettingsConfigPath,
                    importSettings.StartingFrom, importSettings.DefaultPath,
                    MultiUser, userAuhenticated);
                ImportFile(importSettings.AppSettingsConfigPath,
                    importSettings.StartingFrom, importSettings.DefaultPath, false, false);
            }

            // The merge runs whenever DoUpdate is set, whatever the mode, after any copy, so a
            // freshly copied file is merged as well.
            if (importSettings.DoUpdate)
            {
                MergeConfigs(importSettings);
            }
        }

        private static void MergeConfigs(SettingsImportOptions importSettings)
        {
            // Path.GetFileName returns null only for a null path, so the null checks skip paths
            // that Import has not filled.
            string userConfigName = Path.GetFileName(importSettings.UserSettingsConfigPath);
            string appConfigName = Path.GetFileName(importSettings.AppSettingsConfigPath);

            // With no default folder there is no server copy to merge from.
            if (importSettings.DefaultPath != null)
            {
                if ( userConfigName != null )
                {
                    MergeConfig(importSettings.UserSettingsConfigPath,
                                Path.Combine(importSettings.DefaultPath, userConfigName));
                }

                if ( appConfigName != null )
                {
                    MergeConfig(importSettings.AppSettingsConfigPath,
                                Path.Combine(importSettings.DefaultPath, appConfigName));
                }
            }
        }

        /// <summary>
        /// Разбор названия секции, указывающей режим обновления настроек пользователя
        /// </summary>
        internal static bool ReadImportOptionsInternal(string configKey, string defaultPathKey, string doUpdateKey, out SettingsImportOptions importSettings)
        {
            // The default folder is read first, and empty text is normalised to null so later code
            // only needs null checks.
            string defaultPath = AppSettingsHelper.GetAppSettingsString(defaultPathKey, null, true);
            if (string.IsNullOrEmpty(defaultPath))
            {
                defaultPath = null;
            }

            // DoUpdate defaults to true when doUpdateKey is absent.
            importSettings = new SettingsImportOptions
                                 {
                                     DoUpdate = GetAppSettingsBool(doUpdateKey, true)
                                 };

            string pathDirectory = AppSettingsHelper.GetAppSettingsString(configKey, null);
            // No starting version configured: Copy mode from the default folder alone, with
            // StartingFrom untouched. Without a default folder too, nothing is imported and false
            // is returned.
            if ( string.IsNullOrEmpty(pathDirectory) )
            {
                if ( defaultPath != null )
                {
                    importSettings.Mode = SettingsImportOptions.Modes.Copy;
                    importSettings.DefaultPath = defaultPath;
                    return true;
                }
                return false;
            }

            importSettings.DefaultPath = defaultPath;

            Version version;
            // For example, a value of 2.0 under configKey sets StartingFrom to that version and
            // Copy mode. Text that CommonUtils.TryParseVersion rejects is logged and gives false,
            // with DefaultPath and DoUpdate still set.
            if (CommonUtils.TryParseVersion(pathDirectory, out version))
            {
                importSettings.StartingFrom = version;
                importSettings.Mode = SettingsImportOptions.Modes.Copy;
                return true;
            }

            log.WarnFormat("ReadImportOptions. Неизвестный тип импорта установок [{0}]", pathDirectory);
            return false;
        }

        //ClientUserSettings.xml / AppConfig.xml
        internal static void ImportFile
            ( string targetSettingsFile, Version startingVersion, string defaultPath,
            bool multiUserMode, bool userAuthenticated )
        {
            // An existing target is never overwritten.
            if (File.Exists(targetSettingsFile))
            {
                return;
            }
            log.DebugFormat("ImportFile. Start. file=[{0}], starting=[{1}], defaultPath=[{2}]", targetSettingsFile, startingVersion, defaultPath);

            // For example, with a target of R\3.0\ClientUserSettings.xml, directoryName is R\3.0
            // and root is R, so sibling folders of R\3.0 are searched for versions.
            string configFileName = Path.GetFileName(targetSettingsFile);
            string directoryName = Path.GetDirectoryName(targetSettingsFile);

            if (multiUserMode)
            {
                if (userAuthenticated)
                {
                    log.DebugFormat("ImportFile. multi-user authenticated mode, move 1 level up from [{0}]", directoryName);
                    directoryName = Path.GetDirectoryName(directoryName);
                }

                if (ExistInSubFolders(directoryName, configFileName))
                {
                    return;
                }
            }

            //Путь к папке отличается от папки актуальной версии,и к папке default на 1 уровень выше
            string root = Path.GetDirectoryName(directoryName);

            // The version folders' parent is created if missing, because Directory.GetDirectories
            // on it would otherwise throw in the copy step.
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            if (multiUserMode)
            {
                ImportSubfolderFiles(directoryName, startingVersion, defaultPath, configFileName, root);
            }
            else
            {
                ImportSingleFile(targetSettingsFile, startingVersion, defaultPath, configFileName, directoryName, root);
            }
        }

        /// <summary>
        /// Picks the source file and copies it to the target. With a starting version, it scans
        /// root's subfolders whose names parse as versions and keeps the one VersionComparer ranks
        /// highest among those not below startingVersion that contain the file. Otherwise, or if
        /// none fits, it uses the same file name in defaultPath. If nothing is found it returns
        /// without copying.
        /// </summary>
        private static void ImportSingleFile(string targetSettingsFile, Version startingVersion, string defaultPath, string fileName, string directoryName, string root)
        {
            // new Version() is 0.0, so the first qualifying folder is accepted by the ranking test
            // below.
            Version importVersion = new Version();
            string importFileName = null;

            if (startingVersion != null)
            {
                foreach (string folder in Directory.GetDirectories(root))
                {
                    string folderName = Path.GetFileName(folder);
                    Version folderVersion;
                    if (!CommonUtils.TryParseVersion(folderName, out folderVersion))
                    {
                        log.DebugFormat("ImportSingleFile. Нераспознана версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }
                 
                    // Folders below startingVersion are skipped.
                    if (VersionComparer.Compare(1, folderVersion, startingVersion) < 0)
                    {
                        log.DebugFormat("ImportSingleFile. Пропущена устаревшая версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }
                  
                    // A folder is taken only when VersionComparer ranks it above the best found so
                    // far. Because all three comparisons pass 1 as the first argument, they order
                    // versions the same way.
                    if (VersionComparer.Compare(1, folderVersion, importVersion) <= 0)
                    {
                        log.DebugFormat("ImportSingleFile. Пропущена ранняя версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }

                    string pathToFile = Path.Combine(folder, fileName);
                    if ( !File.Exists( pathToFile ) )
                    {
                        log.DebugFormat("ImportSingleFile. Отстуствует файл в версии: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }
                    // Updating both together keeps importFileName pointing at the file of the
                    // highest-ranked folder seen so far.
                    importVersion = folderVersion;
                    importFileName = pathToFile;
                    log.DebugFormat("ImportSingleFile. Найдены установки версии: [{0}] in [{1}]", folderName, folder);
                }
            }

            // The default folder is used only when no versioned folder qualified, or when there
            // was no starting version.
            if (importFileName == null && defaultPath != null)
            {
                string pathToFile = Path.Combine(defaultPath, fileName);
                if (File.Exists(pathToFile))
                {
                    importFileName = pathToFile;
                    log.DebugFormat("ImportSingleFile. Используются установки по-умолчаию: [{0}]", pathToFile);
                }
            }

            if (importFileName == null)
            {
                return;
            }

            log.InfoFormat("ImportSingleFile. Импортируются установки из [{0}]", importFileName);
            try
            {
                // The target's own folder may not exist yet, and File.Copy needs it.
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                File.Copy(importFileName, targetSettingsFile);
            }
            catch (Exception ex)
            {
                // A failed copy is logged and not rethrown, so a missing target file simply stays
                // missing.
                log.WarnFormat("ImportSingleFile. Ошибка импорта из [{0}]: {1}", importFileName, ex);
            }
        }

        /// <summary>
        /// Multi-user form of ImportSingleFile. A version folder qualifies when any of its direct
        /// subfolders holds the file. The per-user subfolders of the chosen folder, or of
        /// defaultPath, are then copied into same-named subfolders of targetDirectory.
        /// </summary>
        private static void ImportSubfolderFiles(string targetDirectory, Version startingVersion, string defaultPath, string fileName, string root)
        {
            Version importVersion = new Version();
            string importDirectory = null;

            if (startingVersion != null)
            {
                foreach (string folder in Directory.GetDirectories(root))
                {
                    string folderName = Path.GetFileName(folder);
                    Version folderVersion;
                    if (!CommonUtils.TryParseVersion(folderName, out folderVersion))
                    {
                        log.DebugFormat("ImportSubfolderFiles. Нераспознана версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }

                    if (VersionComparer.Compare(1, folderVersion, startingVersion) < 0)
                    {
                        log.DebugFormat("ImportSubfolderFiles. Пропущена устаревшая версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }

                    if (VersionComparer.Compare(1, folderVersion, importVersion) <= 0)
                    {
                        log.DebugFormat("ImportSubfolderFiles. Пропущена ранняя версия: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }

                    // One level of subfolders is enough to qualify; it need not be the current
                    // user's folder.
                    if (!ExistInSubFolders(folder, fileName))
                    {
                        log.DebugFormat("ImportSubfolderFiles. Отстуствует файлы в версии: [{0}] in [{1}]", folderName, folder);
                        continue;
                    }
                    importVersion = folderVersion;
                    importDirectory = folder;
                    log.DebugFormat("ImportSubfolderFiles. Найдены установки версии: [{0}] in [{1}]", folderName, folder);
                }
            }

            // The default folder is used only when it has at least one subfolder holding the file.
            if (importDirectory == null && defaultPath != null && ExistInSubFolders(defaultPath, fileName))
            {
                importDirectory = defaultPath;
                log.DebugFormat("ImportSubfolderFiles. Используются установки по-умолчаию: [{0}]", defaultPath);
            }

            if (importDirectory == null)
            {
                return;
            }
            
            log.InfoFormat("ImportSubfolderFiles. Импортируются установки из [{0}]", importDirectory);
            
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }
            // Each user subfolder is copied on its own: subfolders without the file are skipped,
            // existing target files are kept, and an error in one subfolder is logged while the
            // loop carries on with the rest.
            foreach (string folder in Directory.GetDirectories(importDirectory))
            {
                try
                {
                    string inputFile = Path.Combine(folder, fileName);
                    if (!File.Exists(inputFile))
                    {
                        continue;
                    }

                    string safePath = Path.Combine(targetDirectory, Path.GetFileName(folder));
                    if (!Directory.Exists(safePath))
                    {
                        Directory.CreateDirectory(safePath);
                    }

                    string safeFile = Path.Combine(safePath, fileName);
                    if (!File.Exists(safeFile))
                    {
                        File.Copy(inputFile, safeFile);
                    }
                }
                catch (Exception ex)
                {
                    log.WarnFormat("ImportSubfolderFiles. Ошибка импорта из подпапки [{0}]: {1}", folder, ex);
                }
            }
        }

        /// <summary>
        /// Searches exactly one level down. A missing directory gives false, and a file placed
        /// directly in directoryName does not count.
        /// </summary>
        internal static bool ExistInSubFolders(string directoryName, string fileName)
        {
            if ( !Directory.Exists(directoryName) )
            {
                return false;
            }
            foreach ( string subFolder in Directory.GetDirectories(directoryName) )
            {
                if ( File.Exists(Path.Combine(subFolder, fileName)) )
                {
                    return true;
                }
            }
            return false;
        }

        public void RemoveSubSection(string section, string subsection)
        {
            // Uses the non-creating lookup, so removing from a missing section adds nothing to the
            // document.
            XmlNode node = GetConfigurationNodeWithoutCreating(section);
            if (node != null)
            {
                RemoveSection(subsection, node);
            }
        }

        /// <summary>
        /// Удаление xml-секции
        /// </summary>
        /// <param name="section">секция для удаления</param>
        /// <param name="parentNode">родительская секция</param>
        private void RemoveSection(string section, XmlNode parentNode )
        {
            // Only the first direct child with that name is removed, and nothing is stamped or
            // saved here; SaveSettings must be called for the removal to reach the file.
            XmlNode node = GetConfigurationNodeWithoutCreating(section, parentNode);
            if ( node != null )
            {
                if (parentNode != null)
                {
                    parentNode.RemoveChild( node );
                }
            }
        }

        #endregion
    }
}
