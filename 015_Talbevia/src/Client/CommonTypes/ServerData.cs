/*
 * Holds the endpoints a client may connect to and turns the one tagged with the IDiscovery
 * contract into a service address. ServerData(string) seeds the list with one such entry.
 * DiscoveryServiceUri finds that entry and passes it to BuildDiscoveryServiceUri, which adds the
 * Default.svc page through Merge for http and https and leaves other schemes unchanged. Merge
 * adjusts an HTTP base before standard Uri combination. For other schemes it rebuilds the address
 * through ServerUriBuilder, with the page as the object name.
 */
using System;
using System.Linq;
using System.Text;
using TalbeVia.Common.Interfaces.Discovery;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>Параметры подключения к серверу.</summary>
    public class ServerData : ICloneable
    {
        /// <summary>Наименование Discovery - ПУ.</summary>
        private static readonly string _discoveryContractName = typeof(IDiscovery).FullName;

        /// <summary>Web сервис, специально для HTTP-адреса. </summary>
        private static readonly Uri _httpServicePage = new Uri(HttpServicePageName, UriKind.Relative);

        // сделано для поддержки старых серверов

        /// <summary>Имя контракта для обратной совместимости.</summary>
        internal const string InternalTalbeViaContractName = "TalbeVia.CommonTypes.IDorvaDor";

        /// <summary>Имя страницы сервиса (HTTP).</summary>
        public const string HttpServicePageName = "Default.svc";

        /// <summary>Контракт - Discovery.</summary>
        public static string DiscoveryContract
        {
            get { return _discoveryContractName; }
        }

        /// <summary>Обратный контракт - TalbeVia для тестов.</summary>
        public static string DorvaDorContract
        {
            get { return InternalTalbeViaContractName; }
        }

        /// <summary>
        /// Leaves Adresses null; Clone and ToString accept that, but DiscoveryEndpoint does not.
        /// </summary>
        public ServerData()
        {
        }

        /// <summary>Параметры подключения по умолчанию.</summary>
        /// <param name="serviceUrl">Url сервиса.</param>
        public ServerData(string serviceUrl)
        {
            // Throws when serviceUrl is not an absolute URI.
            Adresses = new[]
            {
                new EndpointMetadata
                {
                    ContractTypeName = DiscoveryContract,
                    Endpoint = new Uri(serviceUrl, UriKind.Absolute)
                }
            };
        }

        /// <summary>Список URL возможных подключений.</summary>
        /// <remarks>Адреса отсортированы по скорости подключения.</remarks>
        public EndpointMetadata[] Adresses { get; set; }

        /// <summary>Дискавери адрес.</summary>
        public EndpointMetadata DiscoveryEndpoint
        {
            // Enumerable.First throws InvalidOperationException when no entry carries the
            // discovery contract.
            get { return Adresses.First(a => a.ContractTypeName == DiscoveryContract); }
        }

        /// <summary>Адрес обнаружения.</summary>
        public string DiscoveryServiceUri
        {
            get { return BuildDiscoveryServiceUri(DiscoveryEndpoint); }
        }

        /// <summary>Конвертирует Discovery Endpoint в формат WCF Uri.</summary>
        /// <param name="discoveryEndpoint">Endpoint обнаружения.</param>
        /// <returns>Адрес Url.</returns>
        public static string BuildDiscoveryServiceUri(EndpointMetadata discoveryEndpoint)
        {
            return IsHttp(discoveryEndpoint.Endpoint)
                ? Merge(discoveryEndpoint.Endpoint, _httpServicePage).ToString()
                : discoveryEndpoint.Endpoint.ToString();
        }

        /// <summary>Конвертирует Discovery Endpoint в формат WCF Uri.</summary>
        /// <param name="discoveryEndpoint">Endpoint обнаружения.</param>
        /// <returns>Адрес Url.</returns>
        public static string BuildDiscoveryServiceUri(Uri discoveryEndpoint)
        {
            return IsHttp(discoveryEndpoint)
                ? Merge(discoveryEndpoint, _httpServicePage).ToString()
                : discoveryEndpoint.ToString();
        }

        /// <summary>Склейка URI с обработкой специального случая Default.svc.</summary>
        /// <param name="baseUri">Базовый адрес.</param>
        /// <param name="page">Имя страницы.</param>
        /// <returns>Склеенный URI.</returns>
        public static Uri Merge(Uri baseUri, Uri page)
        {
            string uriString = baseUri.OriginalString;
            if (IsHttp(baseUri))
            {
                // Searches the original text, ignoring case, for the last .svc to tell whether the
                // base already names a service page.
                var i = uriString.LastIndexOf(".svc", StringComparison.OrdinalIgnoreCase);
                // Uri combination replaces the last segment unless the base ends with a slash, so
                // a base that names no page gets a slash and the page is appended to it.
                if (!uriString.EndsWith("/") && i < 0)
                {
                    uriString += "/";
                    baseUri = new Uri(uriString, UriKind.Absolute);
                }
                else if(i > 0)
                {
                    uriString = uriString.Substring(0, i);
                    baseUri = new Uri(uriString, UriKind.Absolute);
                }
            } else
            {
                var info = ServerUriBuilder.ParseUrl(baseUri.ToString());
                string resource = page.ToString();
                if (resource.StartsWith("/"))
                {
                    resource = resource.Substring(1);
                }
                info.ObjectName = resource;

                return new Uri(info.ToString());
            }
            return new Uri(baseUri, page);
        }

        /// <summary>Схема http(s)?.</summary>
        /// <param name="urlBase">Адрес.</param>
        /// <returns>Схема http(s)?.</returns>
        public static bool IsHttp(string urlBase)
        {
            if (urlBase == null) return false;
            // Checks the raw text prefix, ignoring case; null counts as not HTTP.
            return urlBase.StartsWith(@"http:", StringComparison.OrdinalIgnoreCase) ||
                urlBase.StartsWith(@"https:", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Схема http(s)?.</summary>
        /// <param name="urlBase">Адрес.</param>
        /// <returns>Схема http(s)?.</returns>
        public static bool IsHttp(Uri urlBase)
        {
            if (urlBase == null) return false;
            return IsHttpScheme(urlBase.Scheme);
        }

        /// <summary>Схема http(s)?.</summary>
        /// <param name="scheme">Схема.</param>
        /// <returns>Схема http(s)?.</returns>
        public static bool IsHttpScheme(string scheme)
        {
            if (scheme == null) return false;
            // Any scheme starting with http qualifies, so https does too.
            return scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Builds a new array and fills it with each element's own Clone; a null Adresses stays
        /// null in the copy.
        /// </summary>
        public ServerData Clone()
        {
            var result = new ServerData();
            if (Adresses != null)
            {
                result.Adresses = new EndpointMetadata[Adresses.Length];

                for (int i = 0; i < Adresses.Length; i++)
                {
                    result.Adresses[i] = Adresses[i].Clone();
                }
            }
            return result;
        }
        
        /// <summary>For UI Binding Only.</summary>
        public override string  ToString()
        {
            // Shows the first endpoint, plus [...] when there are more, and an empty string for a
            // null or empty list.
            var str = new StringBuilder(256);
            if (Adresses != null)
                if (Adresses.Length > 0)
                {
                    str.Append(Adresses[0].Endpoint);
                    if (Adresses.Length > 1)
                    {
                        str.Append(" [...]");
                    }
                }
            return str.ToString();
        }
        
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
