using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using log4net;
using TalbeVia.WebServices.ExternalConfig;
using TalbeVia.WebServices.Server.Interfaces;

namespace TalbeVia.Web.BusinessLogic.ExternalConfig
{
    /// <summary>
    /// Конфигурационные данные для внешних приложений из файла ExternalConfig.xml (схема
    /// ExternalConfig/file/201008): свойства, коллекции и словари, сгруппированные по сервисам.
    /// Файл читается один раз при создании; отсутствующий файл означает пустую конфигурацию.
    /// </summary>
    public class ExternalConfigManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string DefaultConfigFileName = "ExternalConfig.xml";

        private readonly ServiceType[] _services;

        public ExternalConfigManager(string configFilePath)
        {
            _services = new ServiceType[0];
            if (!File.Exists(configFilePath))
            {
                log.WarnFormat("Файл конфигурации {0} не найден", configFilePath);
                return;
            }
            using (var stream = File.OpenRead(configFilePath))
            {
                var config = (ConfigType)new XmlSerializer(typeof(ConfigType)).Deserialize(stream);
                _services = config.Service ?? _services;
            }
        }

        /// <summary>
        /// ExternalConfig.xml в корневой папке приложения.
        /// </summary>
        public static string GetDefaultConfigFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultConfigFileName);
        }

        /// <summary>
        /// Значение свойства или null, если сервиса или свойства нет.
        /// </summary>
        public string GetValue(string serviceName, string propertyName)
        {
            var service = FindService(serviceName);
            var property = service == null || service.Property == null ? null : service.Property.FirstOrDefault(p => p.name == propertyName);
            return property == null ? null : property.value;
        }

        /// <summary>
        /// Значения коллекции или null, если сервиса или коллекции нет.
        /// </summary>
        public string[] GetCollection(string serviceName, string propertyName)
        {
            var service = FindService(serviceName);
            var collection = service == null || service.Collection == null ? null : service.Collection.FirstOrDefault(c => c.name == propertyName);
            return collection == null ? null : collection.Value ?? new string[0];
        }

        /// <summary>
        /// Элементы словаря или null, если сервиса или словаря нет.
        /// </summary>
        public KeyValue[] GetDictionary(string serviceName, string propertyName)
        {
            var service = FindService(serviceName);
            var dictionary = service == null || service.Dictionary == null ? null : service.Dictionary.FirstOrDefault(d => d.name == propertyName);
            if (dictionary == null)
                return null;
            return (dictionary.Entry ?? new DictionaryEntryType[0]).Select(e => new KeyValue { Key = e.key, Value = e.value }).ToArray();
        }

        private ServiceType FindService(string serviceName)
        {
            return _services.FirstOrDefault(s => s.name == serviceName);
        }
    }
}
