using System;

namespace TalbeVia.Common.Interfaces.Discovery
{
    /// <summary>
    /// Fixed Uris used as discovery scopes and option keys. Matching compares Uris, so these values
    /// must stay the same on client and server.
    /// </summary>
    public static class TalbeViaDiscovery
    {
        /// <summary>
        /// Namespace for the service contracts; changing it breaks compatibility with existing
        /// clients.
        /// </summary>
        public const string ServiceNamespace = "http://services.example/talbevia";

        /// <summary>
        /// Поиск по точному совпадению
        /// </summary>
        public static readonly Uri MatchByExact = new Uri("Http://schemas.example/ContentServer/Discovery/Find/2011-09/MatchByExact");

        /// <summary>
        /// Поиск по части совпадения
        /// </summary>
        public static readonly Uri MatchByPrefix = new Uri("Http://schemas.example/ContentServer/Discovery/Find/2011-09/MatchByPrefix");

        /// <summary>
        /// Транспорт TCP
        /// </summary>
        public static readonly Uri NetTcp = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/NetTcp");

        /// <summary>
        /// Транспорт HTTP
        /// </summary>
        public static readonly Uri Http = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/Http");

        /// <summary>
        /// Безопасное подключение
        /// </summary>
        public static readonly Uri Secured = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/Secured");

        /// <summary>
        /// Небезопасное подключение
        /// </summary>
        public static readonly Uri NotSecured = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/NotSecured");

        /// <summary>
        /// Однонаправленный сервис
        /// </summary>
        public static readonly Uri Streamed = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/Streamed");

        /// <summary>
        /// Использование Claim аутентификации
        /// </summary>
        public static readonly Uri ClaimBased = new Uri("Http://schemas.example/ContentServer/Discovery/Protocol/2011-09/ClaimBased");

        /// <summary>
        /// Windows аутентификация
        /// </summary>
        public static readonly Uri WindowsAuthentication = new Uri("Http://schemas.example/ContentServer/Discovery/Authentication/2011-09/Windows");

        /// <summary>
        /// Username-password аутентификация
        /// </summary>
        public static readonly Uri UserNameAuthentication = new Uri("Http://schemas.example/ContentServer/Discovery/Authentication/2011-09/UserName");

        /// <summary>
        /// DNS-эквивалент сертифката
        /// </summary>
        public static readonly Uri DnsIdentity = new Uri("http://schemas.example/ContentServer/Discovery/2013-06/DnsIdenity");

        /// <summary>
        /// Обрезать порт в адрессе подключения
        /// </summary>
        public static readonly Uri PortRedirect = new Uri("http://schemas.example/ContentServer/Discovery/2013-06/PortRedirect");
    }
}
