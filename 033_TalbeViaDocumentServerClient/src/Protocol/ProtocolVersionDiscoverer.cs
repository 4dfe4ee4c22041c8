/*
 * Asks the document server for its protocol version over a fresh stream and parses the reply into
 * a ProtocolVersion. GetServerVersionInfo sends the version command name, then a property set
 * carrying the command id, then reads back one property set and takes its VersionInfo entry. The
 * protocol layer, stream factory and property factory it uses are fixed at construction. Both
 * internal constructors pass them through a small InitializationContext struct into one private
 * constructor: one constructor builds the protocol stack itself, and the other takes ready-made
 * parts.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TalbeVia.DocumentServer.Client.Connection;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    internal class ProtocolVersionDiscoverer : IVersionDiscoverer
    {

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sent as the command name by StartCommand; the trailing CRLF is part of the constant.
        /// </summary>
        internal const string VersionInfoCommandName = "GetVersionInfo\r\n";
        internal const string VersionInfoCommandId = "12";

        private readonly IProtocolLayer _comm;
        private readonly IStreamFactory _streamFactory;
        private readonly CommandPropertiesFactory _cmdProps;

        public async Task<ProtocolVersion> GetServerVersionInfo(bool useServer)
        {
            string versionInfo;
            _log.Debug("Открываем соединение");
            try
            {
                // Each call opens its own stream, and the using block disposes it once the reply
                // is read or an exception leaves the block.
                using (Stream stream = await _streamFactory.CreateStream(-1).ConfigureAwait(false))
                {
                    // Order matters: first the command name, then the request properties, then the
                    // response, all on the same stream.
                    await _comm.StartCommand(stream, -1, VersionInfoCommandName).ConfigureAwait(false);
                    var properties = _cmdProps.CreateDefaultProperties();
                    properties.SetStringValue(CommandPropertiesFactory.Properties.CommandId, VersionInfoCommandId);
                    await _comm.SendProperties(stream, -1, properties).ConfigureAwait(false);
                    var responseProperties = await _comm.ReceiveProperties(stream, -1).ConfigureAwait(false);
                    versionInfo = responseProperties.GetStringValue(CommandPropertiesFactory.Properties.VersionInfo);
                    if (versionInfo == null)
                    {
                        throw new ProtocolException("Версия сервера отсутствует в ответном сообщении", _log);
                    }
                }
            }
            catch (DocumentServerProviderException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new ProtocolException("Не удалось получить версию с сервера документов", e, _log);
            }
            // Parsing happens outside the try, so a malformed version string is not wrapped by the
            // handlers above.
            return ProtocolVersion.FromString(versionInfo);
        }

        private struct InitializationContext
        {
            public readonly CommandPropertiesFactory Properties;
            public readonly IProtocolLayer Protocol;
            public readonly IStreamFactory Connections;

            public InitializationContext(CommandPropertiesFactory props, IProtocolLayer protocol, IStreamFactory conns)
            {
                Properties = props;
                Protocol = protocol;
                Connections = conns;
            }
        }

        /// <summary>
        /// Builds the full protocol stack from InitParameters: a DataFormatter limited by
        /// ChunkLengthLimit, a ProtocolDataChunk over it and a ProtocolLayer over both, plus a new
        /// property factory; the stream factory is used as given.
        /// </summary>
        private static InitializationContext InitContext(InitParameters initParams, IStreamFactory streamFactory)
        {
            var formatter = new DataFormatter(4096, initParams.ChunkLengthLimit);
            var rawSizeLimits = new ProtocolDataChunk(formatter);
            var protocol = new ProtocolLayer(formatter, rawSizeLimits);
            var connections = streamFactory;
            var propsFactory = new CommandPropertiesFactory();

            return new InitializationContext(propsFactory, protocol, connections);
        }

        private static InitializationContext InitContext(CommandPropertiesFactory propsFactory, IProtocolLayer comm, IStreamFactory streamFactory)
        {
            return new InitializationContext(propsFactory, comm, streamFactory);
        }

        internal ProtocolVersionDiscoverer(InitParameters initParams, IStreamFactory streamFactory) :
            this(InitContext(initParams, streamFactory))
        { }

        internal ProtocolVersionDiscoverer(CommandPropertiesFactory propsFactory, IProtocolLayer comm, IStreamFactory streamFactory) :
            this(InitContext(propsFactory, comm, streamFactory))
        { }

        private ProtocolVersionDiscoverer(InitializationContext context)
        {
            _comm = context.Protocol;
            _streamFactory = context.Connections;
            _cmdProps = context.Properties;
        }
    }
}
