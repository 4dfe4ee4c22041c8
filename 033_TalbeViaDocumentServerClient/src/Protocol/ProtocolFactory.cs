/*
 * Builds the protocol object for a server version reported by the caller, and accepts only major
 * version 1 whatever the minor part is. Each call wires up a new formatter, protocol layer and
 * chunk transport, so the returned protocols share only the settings and the stream factory.
 */
using System.Reflection;
using log4net;
using TalbeVia.DocumentServer.Client.Connection;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Выдаёт протокол для версии сервера; все протоколы работают через одну фабрику соединений
    /// </summary>
    internal class ProtocolFactory : IProtocolFactory
    {
        internal const int SupportedMajorVersion = 1;

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly InitParameters _settings;
        private readonly IStreamFactory _streamFactory;

        internal ProtocolFactory(InitParameters settings, IStreamFactory streamFactory)
        {
            _settings = settings;
            _streamFactory = streamFactory;
        }

        public IProtocol GetProtocol(int majorVersion, int minorVersion)
        {
            // For example, 1.7 is accepted, while 2.0 throws UnsupportedVersionException naming
            // both parts.
            if (majorVersion != SupportedMajorVersion)
                throw new UnsupportedVersionException(_log, "Версия сервера документов {0}.{1} не поддерживается", majorVersion, minorVersion);

            var formatter = new DataFormatter(4096, _settings.ChunkLengthLimit);
            var layer = new ProtocolLayer(formatter, new ProtocolDataChunk(formatter));
            // ChunkLengthLimit sizes both the formatter and the buffer that ProtocolV1 uses to
            // send Put data.
            return new ProtocolV1(layer, new CommandPropertiesFactory(), _streamFactory, _settings.ChunkLengthLimit);
        }
    }
}
