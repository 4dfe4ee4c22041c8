/*
 * Moves raw byte ranges over a connection stream: receiving loops until the requested count has
 * arrived, while sending hands the whole range to one WriteAsync call.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TalbeVia.DocumentServer.Client.Exception;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Передаёт куски данных по соединению: чтение ждёт, пока придут все запрошенные байты
    /// </summary>
    internal class ProtocolDataChunk : IProtocolDataChunk
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal ProtocolDataChunk(IDataFormatter formatter) { }

        public async Task ReceiveDataChunk(Stream conn, int cmdId, byte[] buf, int offset, int length)
        {
            // ReadAsync may return fewer bytes than asked, so offset and length move on by each
            // read; for example, 100 bytes arriving as 60 and then 40 take two passes.
            while (length > 0)
            {
                var read = await conn.ReadAsync(buf, offset, length).ConfigureAwait(false);
                if (read == 0)
                    throw new ProtocolException(_log, "Соединение закрыто до получения всех данных: CmdID={0}", cmdId);
                offset += read;
                length -= read;
            }
        }

        public Task SendDataChunk(Stream conn, int cmdId, byte[] data, int offset, int length)
        {
            return conn.WriteAsync(data, offset, length);
        }
    }
}
