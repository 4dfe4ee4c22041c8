/*
 * Creates clients for the core service in two ways: Wrapped builds a new client for one address
 * and hands it to WCFHelper.Wrap, while Pooled passes the address, configuration name and a
 * factory delegate to the base class's Pooled helper. The overloads without a configuration name
 * pick one from the address scheme. The overloads taking EndpointMetadata reject a missing object
 * or endpoint with a logged exception before forwarding its Endpoint. CheckInstruction is a shared
 * guard that the instruction extensions call before talking to the service.
 */
using System;
using TalbeVia.Common.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.Common.Interfaces.Exceptions;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.Client.Core
{
    // Wrapped and Pooled ==================================================
    public class CoreServiceClient : CoreServiceClientGeneric<ICoreServiceClient>
    {
        /// <summary>
        /// Handed to the base Pooled helper as the way to build a client for a given address and
        /// configuration name; it reaches the internal constructor.
        /// </summary>
        static ClientFactory factory = delegate(Uri url, string cfg)
        {
            return new CoreServiceClient(url, cfg);
        };

        internal CoreServiceClient(Uri address, string configurationName)
            : base(address, configurationName) { }

        public static IPoolableObjectHolder<CoreServiceClient> Wrapped(Uri serverAddress, string configurationName)
        {
            return WCFHelper.Wrap(new CoreServiceClient(serverAddress, configurationName));
        }

        /// <summary>
        /// Http addresses use the "DorvaDor_Http" configuration and every other scheme uses
        /// "DorvaDor_NetTcp".
        /// </summary>
        public static IPoolableObjectHolder<CoreServiceClient> Wrapped(Uri serverAddress)
        {
            string cfg = ServerData.IsHttp(serverAddress) ? "DorvaDor_Http" : "DorvaDor_NetTcp";
            return Wrapped(serverAddress, cfg);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Wrapped(EndpointMetadata serverInfo, string configurationName)
        {
            if (serverInfo == null || serverInfo.Endpoint == null)
                throw new LoggedArgumentNullException("Server address is null", log);
            
            return Wrapped(serverInfo.Endpoint, configurationName);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Wrapped(EndpointMetadata serverInfo)
        {
            if (serverInfo == null || serverInfo.Endpoint == null)
                throw new LoggedArgumentNullException("Server address is null", log);

            // Same choice of configuration as the Uri overload, made on the endpoint after the
            // null checks.
            string cfg = ServerData.IsHttp(serverInfo.Endpoint) ? "DorvaDor_Http" : "DorvaDor_NetTcp";
            return Wrapped(serverInfo.Endpoint, cfg);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Pooled(Uri serverAddress, string configurationName)
        {
            return Pooled<CoreServiceClient>(serverAddress, configurationName, factory);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Pooled(EndpointMetadata serverInfo, string configurationName)
        {
            if (serverInfo == null || serverInfo.Endpoint == null)
                throw new LoggedArgumentNullException("Server address is null", log);
            
            return Pooled(serverInfo.Endpoint, configurationName);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Pooled(Uri serverAddress)
        {
            string cfg = ServerData.IsHttp(serverAddress) ? "DorvaDor_Http" : "DorvaDor_NetTcp";
            return Pooled(serverAddress, cfg);
        }

        public static IPoolableObjectHolder<CoreServiceClient> Pooled(EndpointMetadata serverInfo)
        {
            if (serverInfo == null || serverInfo.Endpoint == null)
                throw new LoggedArgumentNullException("Server address is null", log);

            // Forwards to the Uri overload, which picks the configuration from the scheme.
            return Pooled(serverInfo.Endpoint);
        }

        /// <summary>
        /// Shared by every null guard here and by CheckInstruction, so thrown argument errors are
        /// logged under this type.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(CoreServiceClient));

        /// <summary>
        /// Throws for a null data set, and for one whose Instructions table has no rows unless
        /// checkZeroRows is false; methodName is placed at the start of the message, as in
        /// "SaveProject. instruction is null".
        /// </summary>
        internal static void CheckInstruction(InstructionDataSet instruction, string methodName, bool checkZeroRows = true)
        {
            if (instruction == null)
            {
                throw new LoggedArgumentNullException(log, "{0}. instruction is null", methodName);
            }

            if (checkZeroRows && instruction.Instructions.Rows.Count == 0)
            {
                throw new LoggedArgumentOutOfRangeException(log, "{0}. Instructions table is empty", methodName);
            }
        }
    }
}
