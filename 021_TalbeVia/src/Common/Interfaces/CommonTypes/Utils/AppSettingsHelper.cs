using System;
using System.Configuration;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Static helpers over ConfigurationManager.AppSettings; each reader returns the given default
    /// when the key is not found.
    /// </summary>
    public static class AppSettingsHelper
    {
        /// <summary>
        /// Reads a type name from the setting under key and creates a provider of that type as T.
        /// </summary>
        public static T CreateInstanceFromSettings<T>(String key) where T: class
        {
            // A missing key yields null as the type name, so the choice of what to do without a
            // configured provider rests with CreateProviderFromTypeName.
            String providerTypeName = AppSettingsHelper.GetAppSettingsString(key, null);
            return NameValueSettingsHelper.CreateProviderFromTypeName<T>(key, providerTypeName);
        }

        /// <summary>
        /// Return int value from appConfg for specified key
        /// </summary>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static Int32 GetAppSettingsInt(String key, Int32 defaultValue)
        {
            return NameValueSettingsHelper.GetInt(ConfigurationManager.AppSettings, key, defaultValue);
        }

        /// <summary>
        /// Return int value from AppConfig for specified key, or 0 when it is not found
        /// </summary>
        public static Int32 GetAppSettingsInt(String key)
        {
            return GetAppSettingsInt(key, 0);
        }

        /// <summary>
        /// Return string value from AppConfig for specified key, or null when it is not found
        /// </summary>
        public static String GetAppSettingsString(String key)
        {
            return GetAppSettingsString(key, null);
        }

        /// <summary>
        /// Return string value from AppConfig for specified key
        /// </summary>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static String GetAppSettingsString(String key, String defaultValue)
        {
            return AppSettingsHelper.GetAppSettingsString(key, defaultValue, false);
        }

        /// <summary>
        /// Return string value from AppConfig for specified key
        /// </summary>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static String GetAppSettingsString(String key, String defaultValue, Boolean expandVariables)
        {
            String retVal = NameValueSettingsHelper.GetString(ConfigurationManager.AppSettings, key, defaultValue);

            // expand variables if needed:
            if (expandVariables && !String.IsNullOrEmpty(retVal))
            {
                retVal = System.Environment.ExpandEnvironmentVariables(retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Return bool value from AppConfig for specified key
        /// </summary>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static Boolean GetAppSettingsBool(String key, Boolean defaultValue)
        {
            return NameValueSettingsHelper.GetBool(ConfigurationManager.AppSettings, key, defaultValue);
        }

        /// <summary>
        /// Return bool value from AppConfig for specified key, or false when it is not found
        /// </summary>
        public static Boolean GetAppSettingsBool(String key)
        {
            return GetAppSettingsBool(key, false);
        }


        /// <summary>
        /// Return enum value from AppConfig
        /// </summary>
        /// <typeparam name="T">Type of enum</typeparam>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static T GetAppSettingsEnum<T>(String key, T defaultValue)
        {
            return NameValueSettingsHelper.GetEnum<T>(ConfigurationManager.AppSettings, key, defaultValue);
        }

        /// <summary>
        /// Return TimeSpan value from AppConfig for specified key
        /// </summary>
        /// <param name="key">appSetting key in config file</param>
        /// <param name="defaultValue">default value, when appSetting not found</param>
        /// <returns>value from app settings for specified key</returns>
        public static TimeSpan GetAppSettingsTimeSpan(String key, TimeSpan defaultValue)
        {
            return NameValueSettingsHelper.GetTimeSpan(ConfigurationManager.AppSettings, key, defaultValue);
        }
        
        /// <summary>
        /// The configured value, or defaultValue when the key is absent, is taken as a path
        /// relative to the per-user, per-version root.
        /// </summary>
        static public String GetLocalSettingsPath(String key, String defaultValue, string productName, string applicationVersion)
        {
            String valueFromAppSettings = AppSettingsHelper.GetAppSettingsString(key, defaultValue);
            // Path.Combine throws on a null part, so a missing key with a null default fails here;
            // a rooted value from config replaces the whole root path instead of being appended to
            // it.
            return Path.Combine(GetLocalSettingsRootPath(productName, applicationVersion), valueFromAppSettings);
        }

        /// <summary>
        /// Builds LocalApplicationData\CompanyName\productName\applicationVersion, so each version
        /// gets its own per-user folder and settings are not shared across versions. The folder is
        /// not created here.
        /// </summary>
        static public String GetLocalSettingsRootPath(string productName, string applicationVersion)
        {
            String valueFromAppSettings = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            valueFromAppSettings = Path.Combine(valueFromAppSettings, CommonTools.CompanyName);
            valueFromAppSettings = Path.Combine(valueFromAppSettings, productName);
            valueFromAppSettings = Path.Combine(valueFromAppSettings, applicationVersion);
            return valueFromAppSettings;
        }
    }
}
