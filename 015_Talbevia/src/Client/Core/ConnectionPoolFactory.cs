/*
 * Adapts a ClientFactory delegate to the pool's factory interface for one server address and
 * configuration name. It creates, checks and closes WCF communication objects.
 */
using System;
using System.ServiceModel;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Client.Core
{
    internal class ConnectionPoolFactory : IPoolableObjectFactory<ICommunicationObject>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Uri _endPointUrl;
        private readonly string _configurationName;
        private readonly ClientFactory _clientFactory;

        public ConnectionPoolFactory(Uri endPointUrl, string configurationName, ClientFactory clientFactory)
        {
            _endPointUrl = endPointUrl;
            _configurationName = configurationName;
            _clientFactory = clientFactory;
        }

        public ICommunicationObject Create()
        {
            log.InfoFormat("Create. Uri=[{0}], config=[{1}]", _endPointUrl, _configurationName);
            // Every new object comes from the delegate, using the address and configuration fixed
            // at construction.
            return _clientFactory(_endPointUrl, _configurationName);
        }

        public bool Valid(ICommunicationObject obj)
        {
            // Only objects in the Created or Opened state pass. A null object, or one that is
            // Opening, Closing, Closed or Faulted, fails.
            return obj != null && (obj.State == CommunicationState.Opened || obj.State == CommunicationState.Created);
        }

        public void Destroy(ICommunicationObject obj)
        {
            WCFHelper.CloseChannel(obj);
        }
    }
}
