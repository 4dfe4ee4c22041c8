/*
 * Opens a new TCP connection to the document server for each command and returns it as a
 * NetworkStream that owns the socket. The same timeout bounds the connect attempt and each later
 * read and write, and cmdId only labels the timeout error.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TalbeVia.DocumentServer.Client.Exception;

namespace TalbeVia.DocumentServer.Client.Connection
{
    /// <summary>
    /// Открывает TCP-соединение с сервером документов; закрытие потока закрывает соединение
    /// </summary>
    internal class DefaultStreamFactory : IStreamFactory
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _host;
        private readonly int _port;
        private readonly TimeSpan _timeout;

        internal DefaultStreamFactory(string host, int port, TimeSpan timeout)
        {
            _host = host;
            _port = port;
            _timeout = timeout;
        }

        public async Task<Stream> CreateStream(int cmdId)
        {
            var client = new TcpClient();
            var connect = client.ConnectAsync(_host, _port);
            // The connect attempt races a delay of the timeout length. If the delay finishes
            // first, the client is closed and the exception below logs itself as it is created.
            if (await Task.WhenAny(connect, Task.Delay(_timeout)).ConfigureAwait(false) != connect)
            {
                client.Close();
                throw new DocumentServerProviderException(_log, "Истёк таймаут соединения с сервером документов {0}:{1}: CmdID={2}", _host, _port, cmdId);
            }
            // Awaiting the finished connect task rethrows its failure, for example a refused
            // connection.
            await connect.ConfigureAwait(false);
            // The stream owns the socket, so disposing the stream closes the connection.
            var stream = new NetworkStream(client.Client, true);
            // A 30 s timeout, for example, becomes 30000 ms for both reads and writes.
            stream.ReadTimeout = stream.WriteTimeout = (int)_timeout.TotalMilliseconds;
            return stream;
        }
    }
}
