/*
 * Reads typed values from name/value configuration sections and falls back to the caller's default
 * when the section, key or value is missing or cannot be parsed. Public overloads that take a
 * section name look the collection up through GetSection, then pass it to internal overloads that
 * work on a NameValueCollection directly. GetString is the common base for the string, enum, time
 * span and type-name lookups, so its "[[null]]" and "[[empty]]" markers apply to all of them.
 * GetInt and GetBool read the raw value instead.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    public static class NameValueSettingsHelper 
    {
        /// <summary>
        /// The logger is named after the declaring type, so all warnings from these lookups share
        /// one logger name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static int GetInt(string sectionName, string key, int defaultValue)
        {
            var section = GetSection(sectionName);
            return GetInt(section, key, defaultValue);
        }

        public static string GetString(string sectionName, string key, string defaultValue)
        {
            var section = GetSection(sectionName);
            return GetString(section, key, defaultValue);
        }

        public static bool GetBool(string sectionName, string key, bool defaultValue)
        {
            var section = GetSection(sectionName);
            return GetBool(section, key, defaultValue);
        }

        public static T GetEnum<T>(string sectionName, string key, T defaultValue)
        {
            var section = GetSection(sectionName);
            return GetEnum(section, key, defaultValue);
        }

        /// <summary>
        /// Unlike the other public lookups, this one takes the collection itself rather than a
        /// section name.
        /// </summary>
        public static TimeSpan GetTimeSpan(NameValueCollection appSettings, string key, TimeSpan defaultValue)
        {
            // Passing null as the default makes a missing key, "[[null]]" and "[[empty]]" all
            // reach the check below and return defaultValue.
            var value = GetString(appSettings, key, null);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            var timeSpan = default(TimeSpan);
            if (TimeSpan.TryParse(value, out timeSpan))
            {
                log.DebugFormat("Значение поля {0}: [{1}] распознано как {2}", key, value, timeSpan);
                return timeSpan;
            }

            log.WarnFormat("Значение поля [{0}] не является правильным интервалом времени: [{1}]. Возвращено значение по умолчанию: {2}", key, value, defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Reads a type name under key and builds an instance of it. The result is null when the
        /// value is absent or the type cannot be found or cast.
        /// </summary>
        public static T CreateInstanceFromSettings<T>(string sectionName, string key) where T : class
        {
            var reportStorageProviderName = GetString(sectionName, key, null);
            return CreateProviderFromTypeName<T>(key, reportStorageProviderName);
        }

        internal static bool GetBool(NameValueCollection section, string key, bool defaultValue)
        {
            if (section == null)
                return defaultValue;

            // The raw value is used here, so the "[[null]]" marker is not recognised for booleans.
            var str = section[key];
            return CommonTools.ConvertToBool(str, defaultValue);
        }

        internal static string GetString(NameValueCollection section, string key, string defaultValue)
        {
            if (section == null)
                return defaultValue;

            var str = section[key];

            if (!string.IsNullOrEmpty(str))
            {
                // "[[null]]" lets a setting override a non-null default with null, and "[[empty]]"
                // lets it supply an empty string. A literally empty value falls through to the
                // default instead.
                if (str == @"[[null]]")
                    return null;
                if (str == @"[[empty]]")
                    return string.Empty;
                return str;
            }
            return defaultValue;
        }

        internal static int GetInt(NameValueCollection section, string key, int defaultValue)
        {
            if (section == null)
                return defaultValue;

            var str = section[key];

            int value;

            // The "[[null]]" marker is not special here. Like an absent key or text such as "12a",
            // it fails to parse and yields defaultValue.
            if (!int.TryParse(str, out value))
            {
                return defaultValue;
            }
            return value;
        }

        internal static T GetEnum<T>(NameValueCollection section, string key, T defaultValue)
        {
            var str = GetString(section, key, null);
            // "[[empty]]" comes back as an empty string rather than null, so it still reaches
            // EnumHelper.TryParse.
            if (str == null)
                return defaultValue;

            T value;
            if (EnumHelper.TryParse(str, true, out value))
            {
                return value;
            }
            return defaultValue;
        }

        internal static T CreateProviderFromTypeName<T>(string key, string providerTypeName) where T : class
        {
            if (!string.IsNullOrEmpty(providerTypeName))
            {
                // With throwOnError set to false, an unknown name gives null instead of an
                // exception.
                var type = Type.GetType(providerTypeName, false);
                if (type != null)
                {
                    // Activator.CreateInstance needs a public parameterless constructor and throws
                    // if the type has none.
                    if (Activator.CreateInstance(type) is T instance)
                        return instance;
                    
                    log.WarnFormat("Тип {0}, заданный в элементе {1} не может быть приведен к {2}", providerTypeName, key, typeof(T).AssemblyQualifiedName);
                }
                else
                {
                    log.WarnFormat("Тип {0}, заданный в элементе {1} не может быть найден", providerTypeName, key);
                }
            }
            return default(T);
        }

        public static NameValueCollection GetSection(string sectionName)
        {
            var section = ConfigurationManager.GetSection(sectionName);
            // An absent section is not an error: callers receive null, and the typed readers then
            // return their defaults.
            if (section == null)
                return null;
            var val = section as NameValueCollection;
            if (val == null)
            {
                // A section that exists but is not a NameValueCollection is treated as a
                // configuration error and thrown rather than ignored.
                throw new LoggedException(
                    string.Format(
                        "Тип {0} не может быть приведен к NameValueCollection",
                        section.GetType()),
                    log);
            }

            return val;
        }
    }
}
