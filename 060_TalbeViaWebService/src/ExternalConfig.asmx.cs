/*
 * Exposes a SOAP service with three methods, each passing a service name and property name to one
 * shared configuration manager and returning its answer unchanged: a single string, a string array
 * or key-value pairs. The manager is built from the default config file path and serves every
 * request.
 */
using System.Web.Services;
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.Web.BusinessLogic.ExternalConfig;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Сервис предоставляет конфигурационные данные для интеграции с внешними приложениями
    /// </summary>
    [WebService(Namespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", Description = "Сервис предоставляет конфигурационные данные для интеграции с внешними приложениями")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [WebServiceBinding(Name = "ExternalConfigSoap12", Namespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008")]
    [WebServiceBinding(Name = "ExternalConfigSoap", Namespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008")]
    public class ExternalConfig : System.Web.Services.WebService, IExternalConfigSoap12
    {
        /// <summary>
        /// Static, so the manager is created once when the class is first used and shared by every
        /// request.
        /// </summary>
        private static readonly ExternalConfigManager manager = new ExternalConfigManager(ExternalConfigManager.GetDefaultConfigFilePath());

        /// <summary>
        /// The true argument enables ASP.NET session state for this call, though the body never
        /// reads it.
        /// </summary>
        [WebMethod(true)]
        string IExternalConfigSoap12.GetValue(string serviceName, string propertyName)
        {
            return manager.GetValue(serviceName, propertyName);
        }

        [WebMethod(true)]
        string[] IExternalConfigSoap12.GetCollection(string serviceName, string propertyName)
        {
            return manager.GetCollection(serviceName, propertyName);
        }

        [WebMethod(true)]
        KeyValue[] IExternalConfigSoap12.GetDictionary(string serviceName, string propertyName)
        {
            return manager.GetDictionary(serviceName, propertyName);
        }

    }
}
