/*
 * Looks up service endpoints through a discovery service over WCF. The constructor stores the
 * address in WCF form. Find builds a ChannelFactory on first use, choosing the HTTP or TCP binding
 * configuration by the address, and opens and closes a fresh channel for each query. FindDorvaDor
 * and GetSTSServiceUri build criteria for the main server and the token service from the same
 * transport test, pick one match, and resolve it against the discovery address; each throws
 * ConnectionException when nothing matches. Dispose closes the cached factory, and a later Find
 * would build a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using log4net;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Exceptions;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Common.Interfaces.Discovery;

namespace TalbeVia.Connection
{
    /// <summary>
    /// Клиент службы обнаружения (контракт <see cref="IDiscovery"/>): ищет адреса служб сервера.
    /// Настройки привязки берутся из конфигурации по имени точки Discovery_NetTcp или Discovery_Http.
    /// </summary>
    public class DiscoveryClient : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Адрес службы обнаружения (в формате WCF).</summary>
        private readonly string _discoveryUri;

        /// <summary>
        /// The factory is created by the first Find and reused for every later query. Dispose
        /// resets it to null.
        /// </summary>
        private ChannelFactory<IDiscovery> _factory;

        /// <summary>Создает клиента службы обнаружения по ее адресу.</summary>
        /// <param name="discoveryUri">Адрес службы обнаружения.</param>
        public DiscoveryClient(string discoveryUri)
        {
            // A null or empty address is rejected before conversion, so every later method can
            // assume an address was given.
            if (string.IsNullOrEmpty(discoveryUri))
                throw new ConnectionException("DiscoveryClient. Адрес службы обнаружения не задан", log);

            _discoveryUri = WCFHelper.ToWcfUri(discoveryUri);
        }

        /// <summary>Ищет точки подключения служб, подходящие под критерий.</summary>
        public IList<EndpointMetadata> Find(FindCriteria criteria)
        {
            if (_factory == null)
            {
                // The binding section is chosen from the converted address, so the HTTP test sees
                // the WCF form of the address.
                string configurationName = ServerData.IsHttp(_discoveryUri)
                    ? WCFConstants.Discovery_HttpConfigurationName
                    : WCFConstants.Discovery_TcpConfigurationName;
                _factory = new ChannelFactory<IDiscovery>(configurationName, new EndpointAddress(_discoveryUri));
            }

            log.DebugFormat("Find. Uri=[{0}], contract={1}", _discoveryUri, criteria.ContractTypeName);
            var channel = _factory.CreateChannel();
            try
            {
                // A null reply from the service becomes an empty list, so callers can test Count
                // or use FirstOrDefault without a null check.
                return channel.Find(criteria) ?? new List<EndpointMetadata>();
            }
            finally
            {
                // The channel is closed in finally whether the query returns or throws; the
                // factory stays open for the next call.
                WCFHelper.CloseChannel((ICommunicationObject)channel);
            }
        }

        /// <summary>Адрес основного сервера (<see cref="IDorvaDor"/>) для транспорта службы обнаружения.</summary>
        /// <param name="secured">Искать защищенное подключение.</param>
        public EndpointMetadata FindDorvaDor(bool secured)
        {
            // The transport scope follows the discovery address: HTTP discovery looks for an HTTP
            // server, otherwise net.tcp.
            Uri transport = ServerData.IsHttp(_discoveryUri) ? TalbeViaDiscovery.Http : TalbeViaDiscovery.NetTcp;
            var found = Find(new FindCriteria(typeof(IDorvaDor), transport,
                secured ? TalbeViaDiscovery.Secured : TalbeViaDiscovery.NotSecured));
            // An empty result means no server matched both the transport and the secured scope.
            if (found.Count == 0)
                throw new ConnectionException(String.Format("Сервер не найден службой обнаружения [{0}]", _discoveryUri), log);

            // When several endpoints match, the first one returned is used.
            return WCFHelper.ResolveEndpoint(_discoveryUri, found[0]);
        }

        /// <summary>Адрес службы выдачи токенов (<see cref="IAuthorizationServer"/>).</summary>
        /// <param name="isUserNameAuthentication">true - вход по логину и паролю, false - Windows аутентификация.</param>
        public EndpointMetadata GetSTSServiceUri(bool isUserNameAuthentication)
        {
            Uri protocol = ServerData.IsHttp(_discoveryUri) ? TalbeViaDiscovery.Http : TalbeViaDiscovery.NetTcp;
            // The search carries two scopes: the protocol and the authentication kind chosen by
            // the flag.
            var scopes = new List<Uri> { protocol, isUserNameAuthentication ? TalbeViaDiscovery.UserNameAuthentication : TalbeViaDiscovery.WindowsAuthentication };

            // The query asks for an exact scope match. The filter then keeps only an entry whose
            // own Scopes list contains the protocol, which skips entries whose Scopes are null.
            var stsServiceUri = Find(new FindCriteria(typeof(IAuthorizationServer).FullName, TalbeViaDiscovery.MatchByExact, scopes))
                .FirstOrDefault(item => item.Scopes != null && item.Scopes.Contains(protocol));
            if (stsServiceUri == null)
                throw new ConnectionException(String.Format("Служба авторизации не найдена службой обнаружения [{0}]", _discoveryUri), log);

            return WCFHelper.ResolveEndpoint(_discoveryUri, stsServiceUri);
        }

        public void Dispose()
        {
            // The null check and reset make a second Dispose do nothing.
            if (_factory != null)
            {
                WCFHelper.CloseChannel(_factory);
                _factory = null;
            }
        }
    }
}
