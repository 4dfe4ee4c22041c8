/*
 * Builds and tears down WCF client proxies for an object pool. Create parses the stored endpoint
 * URL and maps its scheme to a named endpoint configuration. It then constructs a DorvaDorClient
 * bound to that address. Valid keeps only proxies whose state is Created or Opened, and Destroy
 * closes a proxy through WCFHelper. The URL is set once in the constructor, so every proxy targets
 * the same server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Exceptions;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Model.Auth;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Connection
{
    internal class WcfConnectionFactory : IPoolableObjectFactory<IDorvaDor>
    {
        private const string HttpSchema = "http";
        private const string NetTcpSchema = "net.tcp";

        private const string HttpEndpointConfigurationName = "DorvaDor_Http";
        private const string NetTcpEndpointConfigurationName = "DorvaDor_NetTcp";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only "http" and "net.tcp" are supported, and the default Dictionary comparer matches
        /// them case-sensitively.
        /// </summary>
        private readonly Dictionary<string, string> _schemaToEndpointNameMap = new Dictionary<string, string>
        {
            {HttpSchema, HttpEndpointConfigurationName},
            {NetTcpSchema, NetTcpEndpointConfigurationName}
        };

        private string endPointUrl;

        public WcfConnectionFactory(string endPointUrl)
        {
            this.endPointUrl = endPointUrl;
        }

        private string GetEndpointNameForSchema(string schema)
        {
            if (!_schemaToEndpointNameMap.ContainsKey(schema))
            {
                // Any other scheme, such as "https", fails here before a client is built.
                throw new ConnectionException("Транспортная схема не поддерживается", log);
            }
            else
            {
                return _schemaToEndpointNameMap[schema];
            }
        }

        #region IPoolableObjectFactory<IDorvaDor> Members

        public IDorvaDor Create()
        {
            var serverAdress = ServerUriBuilder.ParseUrl(endPointUrl);
            // "tcp" is accepted as shorthand and must be rewritten before the lookup, because the
            // map has no "tcp" key.
            if (serverAdress.Schema == "tcp") serverAdress.Schema = NetTcpSchema;

            string endpointName = GetEndpointNameForSchema(serverAdress.Schema);            
            string serviceUrl = serverAdress.ToString();            
            var endpoint = new EndpointAddress(serviceUrl);

            log.InfoFormat("Create. Uri=[{0}]", serviceUrl);

            // The endpoint name picks the binding settings from application configuration, and the
            // explicit address is used as the service address.
            var serverContractClient = new DorvaDorClient(endpointName, endpoint);            

            return serverContractClient;
        }

        public bool Valid(IDorvaDor obj)
        {
            // An object that is not an ICommunicationObject counts as invalid. Faulted, Closing
            // and Closed proxies also fail, so the pool can discard them.
            var communicationObject = obj as ICommunicationObject;
            return communicationObject != null &&
                   (communicationObject.State == CommunicationState.Opened ||
                    communicationObject.State == CommunicationState.Created);
        }

        public void Destroy(IDorvaDor obj)
        {
            CloseChannelObject(obj);
        }

        #endregion
        
        public static void CloseChannelObject(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            // Null and non-WCF objects are ignored without error.
            if (communicationObject == null)
                return;
            CloseChannel(communicationObject);
        }

        public static void CloseChannel(ICommunicationObject channel)
        {
            WCFHelper.CloseChannel(channel);
        }
    }
}
